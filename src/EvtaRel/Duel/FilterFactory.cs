/*
 * Turns a TargettingFilter into a slot predicate seen from a source. CreateFilterFunc reads the
 * source's player, slot and character once, builds shared helper tests and line and lane offsets,
 * then returns one lambda per filter. The lambdas capture the duel, the source and the parameters,
 * so the board tests read the board when they are called, while the stat limits of the comparison
 * filters are fixed when the filter is built. Filters without a case, the leader filter types
 * among them, accept every slot. The extension methods sort filters and targetting bases into
 * leader kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;

namespace EvtaRel.Duel
{
    public static class TargettingExtMethod
    {
        /// <summary>
        /// Filters that judge a leader step rather than slots.
        /// </summary>
        public static bool IsLeaderFilterType(this TargettingFilter filter)
        {
            // Exactly three filter values count as leader filters; every other value returns
            // false.
            switch (filter)
            {
                case TargettingFilter.HasRecruitCharacterInLibrary:
                case TargettingFilter.OutsidetheBoxFilter:
                case TargettingFilter.PlayerHasResource:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsLeaderTargetBase(this TargettingBase targettingBase)
        {
            return targettingBase == TargettingBase.MyLeader || targettingBase == TargettingBase.OpponentLeader;
        }
    }

    /// <summary>
    /// Turns a targetting filter into a test on slots, seen from the step's reference point. The
    /// forward direction of a player runs from its home line: Player1 looks towards higher lines,
    /// Player2 towards lower ones.
    /// </summary>
    public static class FilterFactory
    {
        public static Func<Slot, bool> CreateFilterFunc(TargettingFilter filter, Duel duel, SourceInfo source, Dictionary<string, string> parameters)
        {
            var playerNo = source.PlayerNo;
            var sourceSlot = source.Slot;
            var sourceCharacter = source.Character;
            int forward = playerNo == PlayerNo.Player2 ? -1 : 1;

            Func<Slot, bool> hasCharacter = slot => slot.GetCharacter() != null;
            Func<Slot, bool> isAlly = slot => slot.GetCharacter() != null && slot.GetCharacter().Controller == playerNo;
            Func<Slot, bool> isEnemy = slot => slot.GetCharacter() != null && slot.GetCharacter().Controller != playerNo;
            // Without a source slot both offsets are 0, so Front and FrontLine match nothing,
            // RearLane and FrontLane match every slot, and RearFace and FrontFace match none.
            Func<Slot, int> lineOffset = slot => sourceSlot == null ? 0 : (slot.GetLine() - sourceSlot.GetLine()) * forward;
            // Lane offsets are not flipped by player, so a higher lane is positive for both sides.
            Func<Slot, int> laneOffset = slot => sourceSlot == null ? 0 : slot.GetLane() - sourceSlot.GetLane();
            // Counts neighbours that IsCrossNeighborSlotEnum does not also report, and is false
            // without a source slot.
            Func<Slot, bool> orthogonalNeighbor = slot => sourceSlot != null && SlotEnumHelper.IsNeighborSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum)
                && !SlotEnumHelper.IsCrossNeighborSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum);

            switch (filter)
            {
                case TargettingFilter.AllSlot: return slot => true;
                // EmptySlot and CharacterNotExist test the same thing, as do SelectedSlot and Self
                // on the next lines.
                case TargettingFilter.EmptySlot: return slot => slot.GetCharacter() == null;
                case TargettingFilter.CharacterNotExist: return slot => slot.GetCharacter() == null;
                case TargettingFilter.SelectedSlot: return slot => sourceSlot != null && slot.SlotEnum == sourceSlot.SlotEnum;
                case TargettingFilter.Self: return slot => sourceSlot != null && slot.SlotEnum == sourceSlot.SlotEnum;
                case TargettingFilter.Character: return hasCharacter;
                case TargettingFilter.Ally: return isAlly;
                // Accepts an empty slot as well as one holding an ally.
                case TargettingFilter.AllySlot: return slot => slot.GetCharacter() == null || isAlly(slot);
                case TargettingFilter.Enemy: return isEnemy;
                case TargettingFilter.ExceptSelf:
                    // Compares card ids, not slots; with no source character every occupied slot
                    // passes.
                    return slot => hasCharacter(slot) && (sourceCharacter == null || slot.GetCharacter().CardId != sourceCharacter.CardId);
                case TargettingFilter.Neighbor: return slot => hasCharacter(slot) && orthogonalNeighbor(slot);
                case TargettingFilter.NotNeighbor:
                    // Leaves out the orthogonal neighbours and the source's own slot, keeping
                    // every other occupied slot.
                    return slot => hasCharacter(slot) && !orthogonalNeighbor(slot) && (sourceSlot == null || slot.SlotEnum != sourceSlot.SlotEnum);
                case TargettingFilter.HasNeighborCharacter:
                    // Judged around the candidate slot, not the source: a slot passes when any
                    // non-cross neighbour of it holds a character, whether or not it holds one
                    // itself.
                    return slot => duel.Battlefield.GetNearSlots(slot.SlotEnum).Any(near => near.GetCharacter() != null
                        && !SlotEnumHelper.IsCrossNeighborSlotEnum(slot.SlotEnum, near.SlotEnum));
                case TargettingFilter.CrossNeighbor:
                    return slot => hasCharacter(slot) && sourceSlot != null && SlotEnumHelper.IsCrossNeighborSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum);
                case TargettingFilter.CrossAll:
                    return slot => hasCharacter(slot) && sourceSlot != null && SlotEnumHelper.IsCrossSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum);
                case TargettingFilter.CrissCross:
                    // The source slot itself is excluded even when IsCrissCrosSlotEnum would
                    // accept it.
                    return slot => hasCharacter(slot) && sourceSlot != null && slot.SlotEnum != sourceSlot.SlotEnum
                        && SlotEnumHelper.IsCrissCrosSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum);
                case TargettingFilter.MovableCharacter:
                    return slot => hasCharacter(slot) && !slot.GetCharacter().HasFlag(CharacterFlag.CanNotMove);
                case TargettingFilter.MovableSlot: return slot => slot.AbleToMove();
                // Front is the one slot straight ahead in the same lane; FrontLine is the whole
                // line ahead.
                case TargettingFilter.Front: return slot => hasCharacter(slot) && laneOffset(slot) == 0 && lineOffset(slot) == 1;
                case TargettingFilter.FrontLine: return slot => hasCharacter(slot) && lineOffset(slot) == 1;
                case TargettingFilter.SameLine: return slot => hasCharacter(slot) && sourceSlot != null && slot.GetLine() == sourceSlot.GetLine();
                case TargettingFilter.SameLane: return slot => hasCharacter(slot) && sourceSlot != null && slot.GetLane() == sourceSlot.GetLane();
                case TargettingFilter.NotSameLane: return slot => hasCharacter(slot) && sourceSlot != null && slot.GetLane() != sourceSlot.GetLane();
                case TargettingFilter.RearLane: return slot => lineOffset(slot) <= 0;
                case TargettingFilter.FrontLane: return slot => lineOffset(slot) >= 0;
                case TargettingFilter.RearFace: return slot => lineOffset(slot) < 0;
                case TargettingFilter.FrontFace: return slot => lineOffset(slot) > 0;
                case TargettingFilter.WithoutBottomLine:
                    return slot => slot.GetLine() != (playerNo == PlayerNo.Player2 ? Battlefield.Row - 1 : 0);
                case TargettingFilter.RightLane: return slot => slot.GetLane() == Battlefield.Column - 1;
                case TargettingFilter.Edge:
                    // True only for the four corner slots.
                    return slot => (slot.GetLine() == 0 || slot.GetLine() == Battlefield.Row - 1)
                        && (slot.GetLane() == 0 || slot.GetLane() == Battlefield.Column - 1);
                case TargettingFilter.TwoByTwo:
                    // Covers the source slot, the slot ahead, the slot one lane higher and the
                    // diagonal between them, so at most four slots; the lane side does not flip
                    // for Player2.
                    return slot => sourceSlot != null && lineOffset(slot) >= 0 && lineOffset(slot) <= 1 && laneOffset(slot) >= 0 && laneOffset(slot) <= 1;
                case TargettingFilter.ThreeByThree:
                    // The source slot and up to eight slots around it; near the edges fewer exist.
                    return slot => sourceSlot != null && Math.Abs(lineOffset(slot)) <= 1 && Math.Abs(laneOffset(slot)) <= 1;
                case TargettingFilter.BeforeSlot: return slot => sourceSlot != null && slot.Index < sourceSlot.Index;
                case TargettingFilter.AbleToRecruit: return slot => DuelCalculator.IsRecruitableSlot(duel, slot.SlotEnum);
                case TargettingFilter.ResourceSlot: return slot => slot.HasResource();
                case TargettingFilter.LockedSlot: return slot => slot.IsLocked();
                case TargettingFilter.NotKnockOuted: return slot => hasCharacter(slot) && slot.GetCharacter().GetHp() > 0;
                case TargettingFilter.EngageCharacter:
                    return slot => isEnemy(slot) && sourceSlot != null && SlotEnumHelper.IsNeighborSlotEnum(sourceSlot.SlotEnum, slot.SlotEnum);
                case TargettingFilter.HasSlotFlag:
                    {
                        string flagName;
                        SlotFlag flag;
                        // The flag name comes from the parameter keyed by the name of
                        // ParamType.SlotFlag; a missing or unparsable value makes the filter match
                        // nothing.
                        if (parameters.TryGetValue(ParamType.SlotFlag.ToString(), out flagName) && Enum.TryParse(flagName, out flag))
                        {
                            return slot => slot.HasFlag(flag);
                        }
                        return slot => false;
                    }
                case TargettingFilter.Matched:
                    return slot =>
                    {
                        var character = slot.GetCharacter();
                        // Uses the character's own controller, not the source player, and
                        // recomputes the battle lines on every call.
                        return character != null && DuelCalculator.GetBattleLines(duel, character.Controller).Any(line => line.Contains(slot.SlotEnum));
                    };
                case TargettingFilter.HasTrigger:
                    return slot => hasCharacter(slot) && duel.TriggerTable.IsImplemented(slot.GetCharacter().Name);
                case TargettingFilter.ChargedCharacter:
                    // Charged means the BattleLineAttack flag is absent; NotChargedCharacter is
                    // the exact opposite for occupied slots.
                    return slot => hasCharacter(slot) && !slot.GetCharacter().HasFlag(CharacterFlag.BattleLineAttack);
                case TargettingFilter.NotChargedCharacter:
                    return slot => hasCharacter(slot) && slot.GetCharacter().HasFlag(CharacterFlag.BattleLineAttack);
                case TargettingFilter.HigherThanTargetHp:
                    return CompareStat(parameters, ParamType.HigherThanTargetHP, sourceCharacter, character => character.GetHp(), (a, b) => a > b);
                case TargettingFilter.LowerThanTargetHp:
                    return CompareStat(parameters, ParamType.LowerThanTargetHP, sourceCharacter, character => character.GetHp(), (a, b) => a < b);
                case TargettingFilter.HigherThanTargetAttack:
                    return CompareStat(parameters, ParamType.HigherThanTargetAttack, sourceCharacter, character => character.GetAttack(), (a, b) => a > b);
                case TargettingFilter.LowerThanTargetAttack:
                    return CompareStat(parameters, ParamType.LowerThanTargetAttack, sourceCharacter, character => character.GetAttack(), (a, b) => a < b);
                case TargettingFilter.HigherThanTargetCost:
                    return CompareStat(parameters, ParamType.HigherThanTargetCost, sourceCharacter, character => Cost(duel, character), (a, b) => a > b);
                case TargettingFilter.LowerThanTargetCost:
                    return CompareStat(parameters, ParamType.LowerThanTargetCost, sourceCharacter, character => Cost(duel, character), (a, b) => a < b);
                default:
                    // Any filter without a case, including the leader filter types, accepts every
                    // slot.
                    return slot => true;
            }
        }

        private static int Cost(Duel duel, Character character)
        {
            var card = duel.FindCardDesc(character.CardId);
            // A character whose card cannot be found counts as cost 0.
            return card == null ? 0 : card.CardCost;
        }

        /// <summary>
        /// Compares a character's stat with the parameter's value, or with the reference
        /// character's stat when the parameter is absent.
        /// </summary>
        private static Func<Slot, bool> CompareStat(Dictionary<string, string> parameters, ParamType type, Character reference,
            Func<Character, int> stat, Func<int, int, bool> compare)
        {
            string text;
            int value;
            bool hasValue = parameters.TryGetValue(type.ToString(), out text) && int.TryParse(text, out value);
            // The limit is fixed once, when the filter is built. A parameter of "5" gives 5. No
            // parameter, or unparsable text, falls back to the reference's stat, say HP 4. With no
            // reference as well the limit is 0, so a Higher filter then takes any positive stat.
            int limit = hasValue ? int.Parse(text) : reference == null ? 0 : stat(reference);
            // Empty slots never pass; with limit 5, HigherThanTargetHp accepts a character at HP 7
            // (7 > 5) and rejects one at exactly 5.
            return slot => slot.GetCharacter() != null && compare(stat(slot.GetCharacter()), limit);
        }
    }
}
