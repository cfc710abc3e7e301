/*
 * Chooses effect targets for triggers and action cards. GetTriggerTargets and GetActionCardTargets
 * pick the level-specific parameter set and hand off to the private GetTargets, which walks each
 * targeting step: it resolves a reference SourceInfo from the step's base, narrows the board's
 * slots through FilterFactory filters, then reorders or trims them with TargetOrder helpers that
 * rank by attack, HP or distance and break ties randomly. Slots chosen by earlier steps are
 * excluded from later ones, and the collected slots become TargetInfo entries after any leader
 * targets. Overlapping triggers instead repeat single-target selection on a cloned duel, applying
 * the effect between rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;

namespace EvtaRel.Duel
{
    public static class Targetting
    {
        /// <summary>
        /// Shared generator used whenever the parameters carry no RandomSeed; GetOrderSlot replaces
        /// it with a seeded instance otherwise, making that selection repeatable.
        /// </summary>
        public static Random RANDOM = new Random();

        /// <summary>
        /// トリガー効果のターゲット選択呼び出し
        /// </summary>
        public static List<TargetInfo> GetTriggerTargets(Duel duel, int sourceId, PlayerNo attackPlayerNo, Character attacker, TriggerData trigger)
        {
            // Parameters are keyed by the source card's level, so the same trigger can target
            // differently per level; the mere presence of an Overlap key selects the repeated
            // single-target path.
            var cardDesc = duel.FindCardDesc(sourceId);
            var parameter = trigger.Parameters[cardDesc.Level];
            if (parameter.ContainsKey("Overlap"))
            {
                return GetOverlapTriggerTargets(duel, sourceId, attackPlayerNo, attacker, trigger, parameter);
            }
            else
            {
                return GetTargets(duel, attackPlayerNo, attacker, trigger.TargettingData, parameter);
            }
        }

        /// <summary>
        /// Picks targets one at a time so each pick sees the effect of the previous ones. For
        /// example TargetCount 3 runs up to three rounds with TargetCount 1; because each round
        /// starts GetTargets with an empty exclusion set, a slot may appear in the result more than
        /// once. The returned list concatenates the picks in round order and is shorter if a round
        /// finds nothing.
        /// </summary>
        private static List<TargetInfo> GetOverlapTriggerTargets(Duel duel, int sourceId, PlayerNo attackPlayerNo, Character attacker, TriggerData trigger,
            Dictionary<string, string> parameter)
        {
            var cardDesc = duel.FindCardDesc(sourceId);
            var targets = new List<TargetInfo>();
            
            //POINT: 1体ずつターゲット/効果発動を繰り返すことで
            //       複数のターゲットを１体に対して効果が重なる状況を再現するためDuel情報をコピーする
            var overLapTestDuel = duel.Clone() as Duel;
            // TargetCount must be present and numeric here; the indexer or int.Parse throws
            // otherwise.
            var overlapTargetCount = int.Parse(parameter["TargetCount"]);
            for (int i = 0; i < overlapTargetCount; i++)
            {
                //Overlap = 1 , TargetCount = 1として１体ずつ実行する
                var adjustedTrigger = new TriggerData(trigger.Name, trigger.Trigger, trigger.TargettingData, trigger.Action,
                    new Dictionary<int, Dictionary<string, string>>
                        { { cardDesc.Level, new Dictionary<string, string>(parameter) } });
                // The parameter dictionary was copied just above, so overriding TargetCount here
                // leaves the caller's parameters untouched.
                adjustedTrigger.Parameters[cardDesc.Level]["TargetCount"] = "1";

                // Selection runs against the clone, so it reflects effects applied in earlier
                // rounds.
                var currentTarget = GetTargets(overLapTestDuel, attackPlayerNo, attacker, adjustedTrigger.TargettingData, 
                    adjustedTrigger.Parameters[cardDesc.Level]);
                // An empty round ends the loop early, keeping the picks made so far.
                if (currentTarget == null || currentTarget.Count == 0)
                    break;

                // Relies on the cloned duel having a last used event card recorded; its name and
                // id are passed to the action.
                var lastUsedEventCardInfo = overLapTestDuel.LastUsedEventCardInfo;
                var usedCardDesc = overLapTestDuel.FindCardDesc(lastUsedEventCardInfo.cardId);
                // Executing the resulting actions on the clone lets the next round's selection see
                // their effect.
                var exeList = TriggerProcessor.ProcessTriggerAction(overLapTestDuel, adjustedTrigger, currentTarget, attackPlayerNo,
                    usedCardDesc.Name, usedCardDesc.CardId);
                foreach (var execution in exeList)
                {
                    execution.Execute(overLapTestDuel);
                }

                targets.AddRange(currentTarget);
            }

            return targets;
        }
        
        /// <summary>
        /// アクションカードのターゲット選択呼び出し
        /// </summary>
        public static List<TargetInfo> GetActionCardTargets(Duel duel, int sourceId, PlayerNo usedPlayerNo, TriggerData trigger, UsedEventCardInfo info)
        {
            // Targets are chosen for the player stored in info, with no source character; info
            // also supplies the slot that the SelectedSlot base starts from.
            var cardDesc = duel.FindCardDesc(sourceId);
            return GetTargets(duel, info.playerNo, null, info, trigger.TargettingData, trigger.Parameters[cardDesc.Level]);
        }

        /// <summary>
        /// Public entry without an event card record; a SelectedSlot base then yields no source and
        /// ends the selection.
        /// </summary>
        public static List<TargetInfo> GetTargets(Duel duel, PlayerNo usePlayerNo, Character source, TargettingData targettingData, Dictionary<string, string> parameters)
        {
            return GetTargets(duel, usePlayerNo, source, null, targettingData, parameters);
        }

        /// <summary>
        /// Walks the targeting steps in order. Leader steps add a leader TargetInfo directly when
        /// their leader filters all pass and skip slot handling. Other steps resolve a SourceInfo,
        /// filter every board slot not already chosen, apply the step's orders, and add the
        /// survivors to the chosen set. A step whose source cannot be resolved stops the walk,
        /// keeping what earlier steps chose. Leader entries come first in the result, followed by
        /// one entry per chosen slot.
        /// </summary>
        private static List<TargetInfo> GetTargets(Duel duel, PlayerNo usePlayerNo, Character source, UsedEventCardInfo info, TargettingData targettingData, Dictionary<string, string> parameters)
        {
            var result = new List<TargetInfo>();
            // Slots chosen by all steps so far; being a set, a slot chosen twice within this call
            // is kept once.
            var maxSelectableSlotEnumList = new HashSet<SlotEnum>();
            foreach (var target in targettingData.TargettingInfos)
            {
                SourceInfo sourceInfo = null;
                if (target.TargettingBase == TargettingBase.NeedPrevTarget)
                {
                    // With nothing chosen yet the source stays null and the walk stops below.
                    if (maxSelectableSlotEnumList.Count > 0)
                    {
                        // Uses the last slot in the set's enumeration order as the previous
                        // target.
                        var prevSlotEnum = maxSelectableSlotEnumList.ToList()[maxSelectableSlotEnumList.Count - 1];
                        var prevSlot = duel.Battlefield.GetSlot(prevSlotEnum);
                        var prevCharacter = prevSlot.GetCharacter();
                        // When an action card record is present its player is used; otherwise the
                        // previous slot's owner.
                        var playerNo = (info != null) ? info.playerNo : prevSlot.PlayerNo;
                        sourceInfo = new SourceInfo(playerNo, prevSlot, prevCharacter);
                    }
                }
                else if (target.TargettingBase.IsLeaderTargetBase())
                {
                    bool isMyLeader = (target.TargettingBase == TargettingBase.MyLeader);
                    // MyLeader targets the using player; any other leader base targets the
                    // opponent.
                    var playerNo = (isMyLeader == false) ? usePlayerNo.GetOppositePlayerNo() : usePlayerNo; 
                    var targetName = (isMyLeader == false) ? "EnemyLeader" : "MyLeader";
                    
                    //リーダーに対するフィルター
                    bool isLeaderEffective = true;
                    foreach (var filter in target.Filters)
                    {
#pragma warning disable 162
                        // Non-leader filters have no effect on a leader step.
                        if (filter.IsLeaderFilterType() == false)
                            continue;
                        switch (filter)
                        {
                            // Passes only if the targeted player's library holds at least one card
                            // with RecruitCount above zero.
                            case TargettingFilter.HasRecruitCharacterInLibrary:
                                var player = duel.GetPlayer(playerNo);
                                var library = player.GetLibrary();
                                var cardlist = library.GetCardList();
                                var recruitableCardList = new List<CardDesc>();
                                foreach (var card in cardlist)
                                {
                                    if (card.RecruitCount > 0)
                                        recruitableCardList.Add(card);
                                }

                                if (recruitableCardList.Count == 0)
                                    isLeaderEffective = false;
                                break;
                            // Passes only if the targeted player's hand holds an available
                            // character card whose base HP is at most LowerThanTargetHP; e.g. a
                            // limit of 3 keeps cards with base HP 1 to 3 and drops one with 4.
                            case TargettingFilter.OutsidetheBoxFilter:
                                var opponent = duel.GetPlayer(playerNo);
                                var hand = opponent.GetHand();
                                var handCardIdList = hand.CardIdList.ToList();
                                var lowHpRange = int.Parse(parameters[ParamType.LowerThanTargetHP.ToString()]);
                                // Iterates backwards so RemoveAt never shifts an entry not yet
                                // visited.
                                for (int i = handCardIdList.Count - 1; i >= 0; i--)
                                {
                                    var cardId = handCardIdList[i];
                                    var cardDesc = duel.FindCardDesc(cardId);
                                    if (cardDesc.IsCardAvailable == false)
                                    {
                                        handCardIdList.RemoveAt(i);
                                        continue;
                                    }

                                    var cardData = duel.CardFactory.GetCardData(cardDesc);
                                    if (cardData.cardType.IsCharacterCard() == false)
                                    {
                                        handCardIdList.RemoveAt(i);
                                        continue;
                                    }

                                    var hp = Character.CalculateBaseHp(duel.DuelType, cardDesc, cardData, duel.CardEnhanceTable.EnhanceTable);
                                    if (hp > lowHpRange)
                                    {
                                        handCardIdList.RemoveAt(i);
                                    }
                                }

                                if (handCardIdList.Count <= 0)
                                    isLeaderEffective = false;
                                break;
                            // Passes only if the targeted player has at least one resource.
                            case TargettingFilter.PlayerHasResource:
                                var opponentPlayer = duel.GetPlayer(playerNo);
                                if (opponentPlayer.ResourceCount <= 0)
                                    isLeaderEffective = false;
                                break;
                        }
#pragma warning restore 162
                    }

                    if (isLeaderEffective == true)
                        result.Add(new TargetInfo(playerNo, null, null, targetName));
                    
                    // Leader steps never add to the chosen slot set, so a later NeedPrevTarget
                    // step cannot build on them.
                    continue;
                }
                else
                {
#pragma warning disable 162
                    switch (target.TargettingBase)
                    {
                        case TargettingBase.SelectedSlot:
                            // Only an action card record supplies the selected slot; a slot
                            // flagged DisableActionCard yields no source, stopping the walk.
                            if (info != null)
                            {
                                var targetSlot = duel.Battlefield.GetSlot(info.slotEnum.Value);
                                if (targetSlot.Flags.Contains(SlotFlag.DisableActionCard) == false)
                                {
                                    sourceInfo = new SourceInfo(usePlayerNo, targetSlot, targetSlot.GetCharacter());
                                }
                            }

                            break;
                        // Supplies a source with just the player and no slot or character, so the
                        // step still filters the whole board.
                        case TargettingBase.NonTarget:
                            PlayerNo playerNo = usePlayerNo;
                            sourceInfo = new SourceInfo(playerNo, null, null);
                            break;
                        case TargettingBase.SourceSlot:
                            // Needs a source character; its slot is found by card id and must not
                            // carry DisableActionCard.
                            var sourceSlot = duel.Battlefield.FindSlot(source.CardId);
                            if (sourceSlot != null)
                            {
                                if (sourceSlot.Flags.Contains(SlotFlag.DisableActionCard) == false)
                                {
                                    sourceInfo = new SourceInfo(sourceSlot.PlayerNo, sourceSlot, sourceSlot.GetCharacter());
                                }
                            }

                            break;
                        case TargettingBase.RecruitMarkCondition:
                            // Uses the slot of the most recently recorded recruit of the source
                            // character, if that recruit is still on the board.
                            var sourceCharacter = duel.Battlefield.FindCharacter(source.CardId);
                            if (sourceCharacter != null)
                            {
                                var recruitMarkCondition = sourceCharacter.GetCondition<RecruitMarkCondition>();
                                if (recruitMarkCondition != null && recruitMarkCondition.RecruitCharacterIdList.Any())
                                {
                                    var recruitCharacterIdList = recruitMarkCondition.RecruitCharacterIdList;
                                    var lastRecruitCharacterId = recruitCharacterIdList.Last();
                                    var recruitedSlot = duel.Battlefield.FindSlot(lastRecruitCharacterId);
                                    if (recruitedSlot != null)
                                    {
                                        sourceInfo = new SourceInfo(recruitedSlot.PlayerNo, recruitedSlot, recruitedSlot.GetCharacter());
                                    }
                                }
                            }

                            break;
                    }
#pragma warning restore 162
                }

                // A step with no resolvable source ends the whole walk, not just this step; later
                // steps are not evaluated.
                if (sourceInfo == null)
                {
                    break;   
                }

                //最大対象候補リスト
                var slotEnumList = duel.Battlefield.GetSlotEnumList().ToList();
                //すでに選択されているリストの要素を削除して「１つのトリガーに複数対象の場合でも、同じキャラに対して二重に効果を受けない」ように
                foreach (var slotEnum in maxSelectableSlotEnumList)
                    slotEnumList.Remove(slotEnum);
                //フィルタ通過対象
                foreach (var filter in target.Filters)
                {
                    // Each filter is built against this step's source and parameters, and filters
                    // are applied one after another, so the survivors must pass all of them.
                    var func = FilterFactory.CreateFilterFunc(filter, duel, sourceInfo, parameters);

                    slotEnumList = slotEnumList.Where(candidate =>
                    {
                        var slot = duel.Battlefield.GetSlot(candidate);
                        return func(slot);
                    }).ToList();
                }

                //抽出対象の並び替え
                foreach (var order in target.TargetOrders)
                {
                    //最小個数を満たさなければキャンセル処理(対象なし)
                    if (order == TargetOrder.MinimumTarget)
                    {
                        // If fewer candidates survive than MinimumTargetCount, the whole call
                        // returns empty, discarding leader and slot targets chosen by earlier
                        // steps too.
                        var minCount = int.Parse(parameters[ParamType.MinimumTargetCount.ToString()]);
                        if (slotEnumList.Count < minCount)
                        {
                            result.Clear();
                            return result; //スキルの対象変更を行わない
                        }

                        continue;
                    }

                    // Orders run in sequence on the already narrowed list, so a later order ranks
                    // only what an earlier one kept.
                    slotEnumList = GetOrderSlot(slotEnumList, order, duel, source, parameters);
                }

                //重複しないように処理
                maxSelectableSlotEnumList.AddRange(slotEnumList);
            }

            //重複を除いた結果をTargetInfo化して返却
            var slotList = ConvertSlotEnumListToSlotList(duel, maxSelectableSlotEnumList.ToList());
            // Each chosen slot becomes a TargetInfo through TargetInfo.ConvertSlotToTargetInfo,
            // whose player is the occupant's controller.
            result.AddRange(ConvertSlotToTargetInfo(slotList));
            return result;
        }

        /// <summary>
        /// Applies one ordering rule. Random and the attack, HP and nearest rules return at most
        /// TargetCount slots (default 1), NearFirst and FarFirst return every candidate reordered
        /// by distance to the source, and All or any other order returns the list unchanged.
        /// </summary>
        private static List<SlotEnum> GetOrderSlot(List<SlotEnum> candidates, TargetOrder targetOrder, Duel duel, Character source,
            Dictionary<string, string> parameters)
        {
            var random = RANDOM;
            if (parameters.ContainsKey(ParamType.RandomSeed.ToString()))
            {
                var seed = int.Parse(parameters[ParamType.RandomSeed.ToString()]);
                if (source != null)
                {
                    var sourceDesc = duel.FindCardDesc(source.CardId);
                    // Mixing in the source card's id, recruit count and knockout count varies the
                    // sequence per card and as those counts change: seed 10 with id 3, recruit 1
                    // and knockout 0 gives 14.
                    seed += sourceDesc.CardId + sourceDesc.RecruitCount + sourceDesc.KnockoutCount;
                }
                
                random = new Random(seed);
            }

            var targetCount = 1;
            if (parameters.ContainsKey(ParamType.TargetCount.ToString()))
            {
                targetCount = int.Parse(parameters[ParamType.TargetCount.ToString()]);
            }
            switch (targetOrder)
            {
                case TargetOrder.Random: return GetRandomTargets(candidates, random, targetCount);
                case TargetOrder.RandomAllowOverlap: return GetRandomTargetsAllowOverlap(candidates, random, targetCount);
                case TargetOrder.MinimumAttack: return GetMinimumAttackTarget(duel, candidates, random, targetCount);
                case TargetOrder.MaximumAttack: return GetMaximumAttackTarget(duel, candidates, random, targetCount);
                case TargetOrder.MinimumHp: return GetMinimumHpTarget(duel, candidates, random, targetCount);
                case TargetOrder.MaximumHp: return GetMaximumHpTarget(duel, candidates, random, targetCount);
                case TargetOrder.Nearest:
                    // Distance-based orders need a source character; its current slot is looked up
                    // by card id.
                    var sourceSlot = duel.Battlefield.FindSlot(source.CardId);
                    return GetNearestTarget(duel, sourceSlot,candidates, random, targetCount);
                case TargetOrder.NearFirst:
                    var targetSourceSlot = duel.Battlefield.FindSlot(source.CardId);
                    return SortSlotNearFirst(duel, targetSourceSlot, candidates, random);
                case TargetOrder.FarFirst:
                    var tragetSlot = duel.Battlefield.FindSlot(source.CardId);
                    return SortSlotFarFirst(duel, tragetSlot, candidates, random);
                case TargetOrder.All:
                default:
                    return candidates;
            }
        }
        
        private static List<TargetInfo> ConvertSlotToTargetInfo(IEnumerable<Slot> slots)
        {
            var result = new List<TargetInfo>();
            foreach (var slot in slots)
                result.Add(TargetInfo.ConvertSlotToTargetInfo(slot));
            return result;
        }

        /// <summary>
        /// Draws without replacement and removes picked entries from the list passed in, so the
        /// caller's candidates shrink; asking for more than exist returns all of them in random
        /// order.
        /// </summary>
        public static List<SlotEnum> GetRandomTargets(List<SlotEnum> candidates, Random random, int targetCount)
        {
            var result = new List<SlotEnum>();
            while (candidates.Count > 0 && targetCount > 0)
            {
                var next = random.Next(candidates.Count);
                result.Add(candidates[next]);
                candidates.RemoveAt(next);
                targetCount--;
            }

            return result;
        }

        /// <summary>
        /// Draws with replacement: the same slot can be picked repeatedly, and targetCount entries
        /// are returned whenever candidates is not empty.
        /// </summary>
        private static List<SlotEnum> GetRandomTargetsAllowOverlap(List<SlotEnum> candidates, Random random, int targetCount)
        {
            var result = new List<SlotEnum>();
            while (candidates.Count > 0 && targetCount > 0)
            {
                var next = random.Next(candidates.Count);
                result.Add(candidates[next]);
                targetCount--;
            }

            return result;
        }

        /// <summary>
        /// Sorts ascending by attack; the comparer reports when a value exceeds the lowest, which
        /// ends the tie run in GetTargetByOption.
        /// </summary>
        public static List<SlotEnum> GetMinimumAttackTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            const bool isAscending = true;
            Func<int, int, bool> compareFunc = (attack, minAttack) => attack > minAttack;
            return GetTargetByAttack(duel, candidates, isAscending, compareFunc, random, targetCount);
        }

        /// <summary>
        /// Mirror of the minimum case: descending order, and a value below the highest ends the tie
        /// run.
        /// </summary>
        public static List<SlotEnum> GetMaximumAttackTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            const bool isAscending = false;
            Func<int, int, bool> compareFunc = (attack, maxAttack) => attack < maxAttack;
            return GetTargetByAttack(duel, candidates, isAscending, compareFunc, random, targetCount);
        }

        private static List<SlotEnum> GetTargetByAttack(Duel duel, List<SlotEnum> candidates, bool isAscending, Func<int, int, bool> compareFunc, Random random,
            int targetCount)
        {
            // Reads the attack of each slot's occupant, so every candidate slot must hold a
            // character.
            Func<Slot, int> sortFunc = slot => slot.GetCharacter().GetAttack();
            return GetTargetByOption(duel, candidates, sortFunc, isAscending, sortFunc, compareFunc, random, targetCount);
        }

        public static List<SlotEnum> GetMinimumHpTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            const bool isAscending = true;
            Func<int, int, bool> compareFunc = (hp, minHp) => hp > minHp;
            return GetTargetByHp(duel, candidates, isAscending, compareFunc, random, targetCount);
        }

        public static List<SlotEnum> GetMaximumHpTarget(Duel duel, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            const bool isAscending = false;
            Func<int, int, bool> compareFunc = (hp, maxHp) => hp < maxHp;
            return GetTargetByHp(duel, candidates, isAscending, compareFunc, random, targetCount);
        }

        private static List<SlotEnum> GetTargetByHp(Duel duel, List<SlotEnum> candidates, bool isAscending, Func<int, int, bool> compareFunc, Random random,
            int targetCount)
        {
            // Reads the occupant's HP, so every candidate slot must hold a character.
            Func<Slot, int> sortFunc = slot => slot.GetCharacter().GetHp();
            return GetTargetByOption(duel, candidates, sortFunc, isAscending, sortFunc, compareFunc, random, targetCount);
        }

        /// <summary>
        /// Ranks by distance to targetSlot, nearest first, breaking distance ties at random.
        /// </summary>
        public static List<SlotEnum> GetNearestTarget(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            Func<float, float, bool> compareFunc = (distance, nearestDistance) => distance > nearestDistance;
            Func<Slot, float> sortAndCompareFunc = slot => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            return GetTargetByOption(duel, candidates, sortAndCompareFunc, true, sortAndCompareFunc, compareFunc, random, targetCount);
        }
        
        /// <summary>
        /// Slot-list overload that round-trips through SlotEnum values and back to board slots.
        /// </summary>
        public static List<Slot> GetNearestTarget(Duel duel, Slot targetSlot, List<Slot> candidates, Random random, int targetCount = 1)
        {
            //SlotEnumListに変更して一番近いSlotを取得、Slot版に戻す
            var candidatesSlotEnum = ConvertSlotListToSlotEnumList(candidates);
            var nearestTargetEnum = GetNearestTarget(duel, targetSlot, candidatesSlotEnum, random, targetCount);
            return ConvertSlotEnumListToSlotList(duel, nearestTargetEnum);
        }

        /// <summary>
        /// Farthest-first counterpart of GetNearestTarget, returning up to targetCount slots.
        /// </summary>
        private static List<SlotEnum> GetFarthestTarget(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random, int targetCount = 1)
        {
            Func<float, float, bool> compareFunc = (distance, farthestDistance) => distance < farthestDistance;
            Func<Slot, float> sortAndCompareFunc = slot => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            return GetTargetByOption(duel, candidates, sortAndCompareFunc, false, sortAndCompareFunc, compareFunc, random, targetCount);
        }
        
        private static List<SlotEnum> SortSlotNearFirst(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random)
        {
            return SortSlotByDistance(duel, targetSlot, candidates, random, true);
        }

        private static List<SlotEnum> SortSlotFarFirst(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random)
        {
            return SortSlotByDistance(duel, targetSlot, candidates, random, false);
        }

        /// <summary>
        /// Returns every candidate, only reordered by distance to targetSlot.
        /// </summary>
        private static List<SlotEnum> SortSlotByDistance(Duel duel, Slot targetSlot, List<SlotEnum> candidates, Random random, bool isAscending)
        {
                
            Func<Slot, float> sortAndCompareFunc = slot => DuelCalculator.GetSlotDistance(slot.SlotEnum, targetSlot.SlotEnum);
            var candidatesSlot = ConvertSlotEnumListToSlotList(duel, candidates);
            var sortedSlot = DuelCalculator.GetSortedList(candidatesSlot, sortAndCompareFunc, isAscending);
                    
            return ConvertSlotListToSlotEnumList(sortedSlot);
        }
        
        /// <summary>
        /// Repeatedly picks from the front of the sorted list: it counts how many following entries
        /// tie with the first (the run ends at the first entry compareFunc marks as worse), chooses
        /// one of the tied entries at random, removes it, and repeats until targetCount picks are
        /// made or the list is empty. For example HPs sorted ascending as 2, 2, 5 with targetCount
        /// 2 first chooses one of the two 2s, then the other 2, never 5.
        /// </summary>
        private static List<SlotEnum> GetTargetByOption<T>(Duel duel, List<SlotEnum> candidates, Func<Slot, T> sortFunc, bool isAscending, Func<Slot, T> compareValue,
            Func<T, T, bool> compareFunc, Random random, int targetCount) where T : IComparable<T>
        {
            var candidateSlots = ConvertSlotEnumListToSlotList(duel, candidates);
            var selectIndices = new List<Slot>();
            var sortedSelectableTargets = DuelCalculator.GetSortedList(candidateSlots, sortFunc, isAscending);
           
            while (sortedSelectableTargets.Count > 0 && targetCount > 0)
            {
                int tieCount = 0;
                var selectedValue = compareValue(sortedSelectableTargets[0]);
                for (int i = 1; i < sortedSelectableTargets.Count; i++)
                {
                    if (compareFunc(compareValue(sortedSelectableTargets[i]), selectedValue))
                    {
                        break;
                    }

                    tieCount++;
                }

                // Random.Next's upper bound is exclusive, so indices 0 through tieCount are
                // possible.
                int nextIndex = random.Next(0, tieCount + 1);
                var selectedValueOption = sortedSelectableTargets[nextIndex];
                selectIndices.Add(selectedValueOption);
                targetCount--;
                sortedSelectableTargets.RemoveAt(nextIndex);
            }

            return ConvertSlotListToSlotEnumList(selectIndices);
        }
        
        /// <summary>
        /// SlotEnumのリストにして返す
        /// </summary>
        public static List<SlotEnum> ConvertSlotListToSlotEnumList(List<Slot> slotList)
        {
            // Output order matches input order, which keeps the sorted order produced by the
            // ranking helpers.
            var list = new List<SlotEnum>();
            foreach(var slot in slotList)
                list.Add(slot.SlotEnum);
            return list;
        }
        
        /// <summary>
        /// Slotのリストにして返す
        /// </summary>
        public static List<Slot> ConvertSlotEnumListToSlotList(Duel duel, List<SlotEnum> slotEnumList)
        {
            // Order is preserved, and each entry is the board's current slot for that value.
            var list = new List<Slot>();
            foreach(var slot in slotEnumList)
                list.Add(duel.Battlefield.GetSlot(slot));
            return list;
        }
    }
}
