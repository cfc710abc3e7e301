/*
 * Defines the executions that change characters on the battlefield: recruiting, moving, swapping,
 * removing, knocking out, transforming, and setting HP, attack, controller, flags and conditions.
 * Each one holds its inputs in readonly fields set by the constructor. Its Execute applies them to
 * the Duel passed in, usually by finding the character by card id and doing nothing when that
 * character is gone. The combat executions pass precomputed results to CombatRule.Apply, which
 * writes the resulting HP onto characters and leaders and does not work out damage itself. Several
 * classes only carry data and do not override Execute here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.AI;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Puts a card on an empty slot as a character. The card leaves the hand or library it was in;
    /// the character enters marked JustEntered and ProcessEtb, so its enter effects fire.
    /// </summary>
    public class RecruitCharacter : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int CardId;
        public readonly SlotEnum SlotEnum;

        /// <summary>
        /// Shards lying on the slot, which the character picks up.
        /// </summary>
        public readonly int GetResourceCount;

        public RecruitCharacter(PlayerNo playerNo, int cardId, SlotEnum slotEnum, int getResourceCount)
        {
            PlayerNo = playerNo;
            CardId = cardId;
            SlotEnum = slotEnum;
            GetResourceCount = getResourceCount;
        }

        public override void Execute(Duel duel)
        {
            // The card is taken out of each of its owner's hand, library and used zone in turn,
            // because the execution does not record which zone it came from.
            var card = duel.FindCardDesc(CardId);
            var owner = duel.GetPlayer(card.Owner);
            owner.GetHand().RemoveCard(CardId);
            owner.GetLibrary().RemoveCard(CardId);
            owner.GetUsedZone().RemoveCard(CardId);
            // Controller can differ from Owner: the card leaves its owner's zones but is played
            // for PlayerNo, and RemoveCharacter and KnockOutCharacter later set Controller back to
            // Owner.
            card.Controller = PlayerNo;
            card.RecruitCount++;

            var character = new Character(duel, card, duel.CardFactory.GetCardData(card));
            // ApplyOption runs after the Character is built from card data, so option stats
            // override the card's. It runs before JustEntered and ProcessEtb are set, so an
            // option's flag list adds to those two flags.
            ApplyOption(character);
            character.SetFlag(CharacterFlag.JustEntered);
            character.SetFlag(CharacterFlag.ProcessEtb);
            var slot = duel.Battlefield.GetSlot(SlotEnum);
            slot.SetCharacter(character);
            // The slot's Recruited flag is added only once, however many recruits land on that
            // slot.
            if (!slot.HasFlag(SlotFlag.Recruited)) slot.Flags.Add(SlotFlag.Recruited);
            // The record is credited to the recruiting player, PlayerNo, not to the card's owner.
            duel.GetPlayer(PlayerNo).Records.Add(ObjectiveType.UseCardType, 1);
        }

        /// <summary>
        /// Hook for subclasses; the base recruit keeps the stats built from card data.
        /// </summary>
        protected virtual void ApplyOption(Character character)
        {
        }
    }

    /// <summary>
    /// A recruit made by a script or an effect, with the option's stats and flags.
    /// </summary>
    public class RecruitCharacterScript : RecruitCharacter
    {
        /// <summary>
        /// A null option means the recruit keeps the card's own stats and gets no extra flags.
        /// </summary>
        public readonly RecruitOption Option;
        public readonly bool IsOnHand;
        public readonly bool IsQuickRecruit;
        public readonly WaveOrder WaveOrder;

        /// <summary>
        /// A script recruit always passes 0 to the base as GetResourceCount.
        /// </summary>
        public RecruitCharacterScript(PlayerNo playerNo, int cardId, SlotEnum slotEnum, RecruitOption option, bool isOnHand, bool isQuickRecruit,
            WaveOrder waveOrder)
            : base(playerNo, cardId, slotEnum, 0)
        {
            Option = option;
            IsOnHand = isOnHand;
            IsQuickRecruit = isQuickRecruit;
            WaveOrder = waveOrder;
        }

        protected override void ApplyOption(Character character)
        {
            if (Option == null) return;
            // A set Hp fills BaseHp, MaxHP and current Hp alike, so Option.Hp = 6 gives a
            // character at 6 of 6 with base 6, whatever the card data says.
            if (Option.Hp.HasValue)
            {
                character.BaseHp = Option.Hp.Value;
                character.MaxHP = Option.Hp.Value;
                character.Hp = Option.Hp.Value;
            }
            // BaseAtk sets both base and current attack. Each stat is applied only when its
            // nullable value has one.
            if (Option.BaseAtk.HasValue)
            {
                character.BaseAttack = Option.BaseAtk.Value;
                character.Attack = Option.BaseAtk.Value;
            }
            if (Option.FlagList != null)
            {
                foreach (var flag in Option.FlagList)
                {
                    character.SetFlag(flag);
                }
            }
        }
    }

    /// <summary>
    /// Moves a character to another slot. The character enters the new slot (JustSlotEntered).
    /// </summary>
    public class MoveCharacter : ExecutionBase
    {
        public readonly int CardID;
        public readonly SlotEnum StartSlotEnum;
        public readonly SlotEnum TargetSlotEnum;
        public readonly bool IsTriggerUsable;
        public readonly int GetResourceCount;
        public readonly bool IsMessaging;

        public MoveCharacter(int cardID, SlotEnum startSlotEnum, SlotEnum targetSlotEnum, bool isTriggerUsable, int getResourceCount, bool isMessaging = true)
        {
            CardID = cardID;
            StartSlotEnum = startSlotEnum;
            TargetSlotEnum = targetSlotEnum;
            IsTriggerUsable = isTriggerUsable;
            GetResourceCount = getResourceCount;
            IsMessaging = isMessaging;
        }

        public override void Execute(Duel duel)
        {
            var start = duel.Battlefield.GetSlot(StartSlotEnum);
            var character = start.GetCharacter();
            // A stale move, where the start slot is empty or now holds another card, does nothing.
            if (character == null || character.CardId != CardID)
            {
                return;
            }
            // The start slot is emptied before the target slot is filled. What the target slot
            // already holds is not checked here.
            start.RemoveCharacter();
            // Moved is set on the character object itself, so the flag goes with it to the new
            // slot.
            character.SetFlag(CharacterFlag.Moved);
            duel.Battlefield.GetSlot(TargetSlotEnum).SetCharacter(character);
        }
    }

    /// <summary>
    /// Exchanges the occupants of two slots. Both occupants are read before either slot is written,
    /// so the first SetCharacter does not lose the character it replaces.
    /// </summary>
    public class SwapCharacter : ExecutionBase
    {
        public readonly int StartCardId;
        public readonly SlotEnum StartSlotEnum;
        public readonly int EndCardId;
        public readonly SlotEnum EndSlotEnum;

        public SwapCharacter(int startCardId, SlotEnum startSlotEnum, int endCardId, SlotEnum endSlotEnum)
        {
            StartCardId = startCardId;
            StartSlotEnum = startSlotEnum;
            EndCardId = endCardId;
            EndSlotEnum = endSlotEnum;
        }

        public override void Execute(Duel duel)
        {
            var start = duel.Battlefield.GetSlot(StartSlotEnum);
            var end = duel.Battlefield.GetSlot(EndSlotEnum);
            var startCharacter = start.GetCharacter();
            var endCharacter = end.GetCharacter();
            start.SetCharacter(endCharacter);
            end.SetCharacter(startCharacter);
        }
    }

    /// <summary>
    /// Takes a character off the battlefield. Where its card goes is up to the caller.
    /// </summary>
    public class RemoveCharacter : ExecutionBase
    {
        public readonly int CardId;
        public readonly SlotEnum SlotEnum;

        public RemoveCharacter(int cardId, SlotEnum slotEnum)
        {
            CardId = cardId;
            SlotEnum = slotEnum;
        }

        public override void Execute(Duel duel)
        {
            var slot = duel.Battlefield.GetSlot(SlotEnum);
            var character = slot.GetCharacter();
            // Acts only when the slot still holds this card id. The card's controller goes back to
            // its owner, undoing a recruit or a control change made for another player.
            if (character != null && character.CardId == CardId)
            {
                slot.RemoveCharacter();
                var card = duel.FindCardDesc(CardId);
                if (card != null) card.Controller = card.Owner;
            }
        }
    }

    /// <summary>
    /// A character knocked out: it leaves the battlefield for its owner's used zone (tokens and
    /// exiled characters leave the duel), and the opponent of its controller scores the knock out.
    /// </summary>
    public class KnockOutCharacter : ExecutionBase
    {
        public readonly int CardId;
        public readonly SlotEnum SlotEnum;
        public readonly bool IsExile;

        public KnockOutCharacter(int cardId, SlotEnum slotEnum, bool isExile)
        {
            CardId = cardId;
            SlotEnum = slotEnum;
            IsExile = isExile;
        }

        public override void Execute(Duel duel)
        {
            var slot = duel.Battlefield.GetSlot(SlotEnum);
            var character = slot.GetCharacter();
            // Only the card still on that slot is knocked out; a slot that is empty or holds
            // another card is left alone.
            if (character == null || character.CardId != CardId)
            {
                return;
            }
            slot.RemoveCharacter();
            var card = duel.FindCardDesc(CardId);
            if (card != null)
            {
                // The count and controller reset happen for an exile too; only the move to the
                // owner's used zone is skipped when IsExile is true.
                card.KnockoutCount++;
                card.Controller = card.Owner;
                if (!IsExile)
                {
                    CardZoneRule.PutToUsedZone(duel, duel.GetPlayer(card.Owner), CardId);
                }
            }
            // The knock out is credited to the player opposite the Controller read from the
            // character object. This runs even when no card description was found.
            duel.GetPlayer(character.Controller.GetOppositePlayerNo()).Records.Add(ObjectiveType.KnockOut, 1);
        }
    }

    /// <summary>
    /// Sets current HP to ResultHp outright, without clamping to MaxHP; a character no longer on
    /// the battlefield is skipped.
    /// </summary>
    public class SetCharacterHp : ExecutionBase
    {
        public readonly int CardId;
        public readonly int ResultHp;
        public readonly int ModifiedHp;
        public readonly bool HasShot;
        public readonly bool HasFloatingMessage;

        public SetCharacterHp(int cardId, int resultHp, int modifiedHp, bool hasShot = true, bool hasFloatingMessage = true)
        {
            CardId = cardId;
            ResultHp = resultHp;
            ModifiedHp = modifiedHp;
            HasShot = hasShot;
            HasFloatingMessage = hasFloatingMessage;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null) character.Hp = ResultHp;
        }
    }

    /// <summary>
    /// Sets MaxHP and pulls current HP down to it when it is above. With MaxHP 5 and Hp 4, lowering
    /// to 3 gives Hp 3, while raising to 7 leaves Hp at 4 rather than healing.
    /// </summary>
    public class SetCharacterMaxHp : ExecutionBase
    {
        public readonly int CardId;
        public readonly int ResultHp;
        public readonly bool HasShot;

        public SetCharacterMaxHp(int cardId, int resultHp, bool hasShot = true)
        {
            CardId = cardId;
            ResultHp = resultHp;
            HasShot = hasShot;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null)
            {
                character.MaxHP = ResultHp;
                character.Hp = Math.Min(character.Hp, ResultHp);
            }
        }
    }

    /// <summary>
    /// Changes only BaseHp; MaxHP and current Hp stay as they are.
    /// </summary>
    public class SetCharacterBaseHp : ExecutionBase
    {
        public readonly int CardId;
        public readonly int BaseHp;
        public readonly bool HasShot;

        public SetCharacterBaseHp(int cardId, int baseHp, bool hasShot = true)
        {
            CardId = cardId;
            BaseHp = baseHp;
            HasShot = hasShot;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null) character.BaseHp = BaseHp;
        }
    }

    /// <summary>
    /// Changes only BaseAttack; current Attack stays as it is and is set separately by
    /// SetCharacterAtk.
    /// </summary>
    public class SetCharacterBaseAtk : ExecutionBase
    {
        public readonly int CardId;
        public readonly int BaseAtk;

        public SetCharacterBaseAtk(int cardId, int baseAtk)
        {
            CardId = cardId;
            BaseAtk = baseAtk;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null) character.BaseAttack = BaseAtk;
        }
    }

    /// <summary>
    /// Sets current Attack to Atk outright and leaves BaseAttack unchanged.
    /// </summary>
    public class SetCharacterAtk : ExecutionBase
    {
        public readonly int CardId;
        public readonly int Atk;
        public readonly int ModifiedAtk;

        public SetCharacterAtk(int cardId, int atk, int modifiedAtk)
        {
            CardId = cardId;
            Atk = atk;
            ModifiedAtk = modifiedAtk;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null) character.Attack = Atk;
        }
    }

    /// <summary>
    /// Gives control to NewController on both the battlefield character and the card description.
    /// Each is updated on its own, so the card's Controller changes even when the character is no
    /// longer found.
    /// </summary>
    public class SetCharacterController : ExecutionBase
    {
        public readonly int CardId;
        public readonly PlayerNo NewController;
        public readonly bool IsPresentation;

        public SetCharacterController(int cardId, PlayerNo newController, bool isPresentation)
        {
            CardId = cardId;
            NewController = newController;
            IsPresentation = isPresentation;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character != null) character.Controller = NewController;
            var card = duel.FindCardDesc(CardId);
            if (card != null) card.Controller = NewController;
        }
    }

    /// <summary>
    /// Sets or clears one flag on a character found by card id, and does nothing when that
    /// character is gone.
    /// </summary>
    public class SetCharacterFlag : ExecutionBase
    {
        public readonly int CardId;
        public readonly CharacterFlag Flag;
        public readonly bool Value;

        public SetCharacterFlag(int cardId, CharacterFlag flag, bool value)
        {
            CardId = cardId;
            Flag = flag;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            if (character == null) return;
            if (Value) character.SetFlag(Flag);
            else character.UnsetFlag(Flag);
        }
    }

    public class SetCondition : ExecutionBase
    {
        public readonly int TargetCardId;
        public readonly Condition Condition;

        public SetCondition(int targetCardId, Condition condition)
        {
            TargetCardId = targetCardId;
            Condition = condition;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(TargetCardId);
            // The character gets a clone of the condition, so it holds a separate object from the
            // one stored in this execution. Later edits to it, such as SetConditionElapsedTurn, do
            // not reach this execution's copy.
            if (character != null) character.AddCondition((Condition)Condition.Clone());
        }
    }

    public class RemoveCondition : ExecutionBase
    {
        public readonly int CardId;
        public readonly int ConditionId;

        public RemoveCondition(int cardId, int conditionId)
        {
            CardId = cardId;
            ConditionId = conditionId;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            // Removes the condition with that id from the character; nothing happens when the
            // character is gone.
            if (character != null) character.RemoveCondition(ConditionId);
        }
    }

    public class SetConditionElapsedTurn : ExecutionBase
    {
        public readonly int CardId;
        public readonly int ConditionId;
        public readonly int ElapsedTurn;

        public SetConditionElapsedTurn(int cardId, int conditionId, int elapsedTurn)
        {
            CardId = cardId;
            ConditionId = conditionId;
            ElapsedTurn = elapsedTurn;
        }

        public override void Execute(Duel duel)
        {
            var character = duel.Battlefield.FindCharacter(CardId);
            // A missing character or a missing condition id makes this a no-op. ElapsedTurn is
            // overwritten, not added to.
            var condition = character == null ? null : character.FindConditionById(ConditionId);
            if (condition != null) condition.ElapsedTurn = ElapsedTurn;
        }
    }

    /// <summary>
    /// Turns a character into another card in place, with the given stats.
    /// </summary>
    public class TransformCharacter : ExecutionBase
    {
        public readonly int TargetCharacterId;
        public readonly int TransformCardId;
        public readonly int Attack;
        public readonly int Hp;
        public readonly int ModifeidAttack;
        public readonly int ModifeidHp;

        public TransformCharacter(int targetCharacterId, int transformCardId, int attack, int hp, int modifeidAttack, int modifeidHp)
        {
            TargetCharacterId = targetCharacterId;
            TransformCardId = transformCardId;
            Attack = attack;
            Hp = hp;
            ModifeidAttack = modifeidAttack;
            ModifeidHp = modifeidHp;
        }

        public override void Execute(Duel duel)
        {
            // The slot is found by the old character's card id, and the new Character is built
            // from TransformCardId's own card description and card data.
            var slot = duel.Battlefield.FindSlot(TargetCharacterId);
            var card = duel.FindCardDesc(TransformCardId);
            if (slot == null || card == null) return;
            var old = slot.GetCharacter();
            // The new card takes the controller of the character it replaces, so a transformed
            // character stays on the same side.
            card.Controller = old.Controller;
            var character = new Character(duel, card, duel.CardFactory.GetCardData(card));
            character.Attack = Attack;
            character.Hp = Hp;
            // MaxHP is raised to Hp when Hp is larger and never lowered: card MaxHP 3 with Hp 5
            // gives MaxHP 5, and with Hp 2 MaxHP stays 3.
            character.MaxHP = Math.Max(character.MaxHP, Hp);
            // JustTransform is set here instead of the recruit flags JustEntered and ProcessEtb.
            character.SetFlag(CharacterFlag.JustTransform);
            slot.RemoveCharacter();
            slot.SetCharacter(character);
        }
    }

    /// <summary>
    /// Holds a card id and a presentation switch only; this class does not override Execute.
    /// </summary>
    public class ExileAfterKnockOut : ExecutionBase
    {
        public readonly int CardId;
        public readonly bool ShowPresentation;

        public ExileAfterKnockOut(int cardId, bool showPresentation)
        {
            CardId = cardId;
            ShowPresentation = showPresentation;
        }
    }

    public class SetCharacterGradient : ExecutionBase
    {
        public readonly int CardID;
        public readonly Character.GradientType GradientType;
        public readonly bool IsTurnOn;

        public SetCharacterGradient(int cardID, Character.GradientType gradientType, bool isTurnOn)
        {
            CardID = cardID;
            GradientType = gradientType;
            IsTurnOn = isTurnOn;
        }
    }

    public class SetCharacterGradientParallel : SetCharacterGradient
    {
        public SetCharacterGradientParallel(int cardID, Character.GradientType gradientType, bool isTurnOn)
            : base(cardID, gradientType, isTurnOn)
        {
        }
    }

    public class SetCharacterStandbyMark : ExecutionBase
    {
        public readonly int CardId;
        public readonly bool IsSet;

        public SetCharacterStandbyMark(int cardId, bool isSet)
        {
            CardId = cardId;
            IsSet = isSet;
        }
    }

    public class EnhanceAttackAndHpExecution : ExecutionBase
    {
        public readonly int CardId;
        public readonly int AttackEnhance;
        public readonly int HpEnhance;

        public EnhanceAttackAndHpExecution(int cardId, int attackEnhance, int hpEnhance)
        {
            CardId = cardId;
            AttackEnhance = attackEnhance;
            HpEnhance = hpEnhance;
        }
    }

    /// <summary>
    /// Holds the list of targets only; this class does not override Execute.
    /// </summary>
    public class PlayCharacterHitEffect : ExecutionBase
    {
        public readonly List<TargetInfo> Targets;

        public PlayCharacterHitEffect(List<TargetInfo> targets)
        {
            Targets = targets;
        }
    }

    /// <summary>
    /// One character strikes another; both end with the HP in the result.
    /// </summary>
    public class CombatCharacter : ExecutionBase
    {
        /// <summary>
        /// The result already holds each side's final HP; nothing is computed here.
        /// </summary>
        public readonly CombatPerSlotCharacterResult MainAttackResult;

        public CombatCharacter(CombatPerSlotCharacterResult mainAttackResult)
        {
            MainAttackResult = mainAttackResult;
        }

        public override void Execute(Duel duel)
        {
            CombatRule.Apply(duel, MainAttackResult);
            // Removing and then adding leaves CombatOccured set whether or not it was set before,
            // without adding a second entry for an existing one.
            duel.Flags.Remove(DuelFlag.CombatOccured);
            duel.Flags.Add(DuelFlag.CombatOccured);
        }
    }

    /// <summary>
    /// Applies a combat result the same way as CombatCharacter, but leaves the CombatOccured duel
    /// flag untouched.
    /// </summary>
    public class CombatEachOther : ExecutionBase
    {
        public readonly CombatPerSlotCharacterResult AttackResult;

        public CombatEachOther(CombatPerSlotCharacterResult attackResult)
        {
            AttackResult = attackResult;
        }

        public override void Execute(Duel duel)
        {
            CombatRule.Apply(duel, AttackResult);
        }
    }

    /// <summary>
    /// The battle lines of a player strike the enemy leader, one result per attack.
    /// </summary>
    public class AllOutAttack : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<CombatPerSlotLeaderResult> CombatPerSlotResults;
        public readonly bool LeaderDead;
        public readonly bool IsAttackPlayerFullHp;
        public readonly bool PlayPresentation;

        public AllOutAttack(PlayerNo playerNo, List<CombatPerSlotLeaderResult> combatPerSlotResults, bool leaderDead, bool isAttackPlayerFullHp,
            bool playPresentation)
        {
            PlayerNo = playerNo;
            CombatPerSlotResults = combatPerSlotResults;
            LeaderDead = leaderDead;
            IsAttackPlayerFullHp = isAttackPlayerFullHp;
            PlayPresentation = playPresentation;
        }

        public override void Execute(Duel duel)
        {
            // Results are applied in list order, and each sets the leader's HP to its own
            // HpRemains, so the last value wins. For example, results with HpRemains 12 and then 8
            // leave the leader at 8.
            foreach (var result in CombatPerSlotResults)
            {
                CombatRule.Apply(duel, result);
            }
            var player = duel.GetPlayer(PlayerNo);
            // The flag and the record are set once per all-out attack, however many results the
            // list holds, including none.
            player.SetFlag(PlayerFlag.BattleLineAttackOccurred, -1);
            player.Records.Add(ObjectiveType.LineAttack, 1);
        }
    }

    /// <summary>
    /// A character strikes a leader directly.
    /// </summary>
    public class DirectLeaderAttack : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly CombatPerSlotLeaderResult CombatPerSlotLeaderResult;

        public DirectLeaderAttack(PlayerNo playerNo, CombatPerSlotLeaderResult combatPerSlotLeaderResult)
        {
            PlayerNo = playerNo;
            CombatPerSlotLeaderResult = combatPerSlotLeaderResult;
        }

        public override void Execute(Duel duel)
        {
            // Unlike AllOutAttack, this sets no player flag and adds no record.
            CombatRule.Apply(duel, CombatPerSlotLeaderResult);
        }
    }

    public class FinalBlow : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;

        public FinalBlow(PlayerNo playerNo)
        {
            PlayerNo = playerNo;
        }
    }

    /// <summary>
    /// Applies a fight's results to the duel.
    /// </summary>
    public static class CombatRule
    {
        /// <summary>
        /// A result that matches neither subclass changes nothing. A character result writes the
        /// attacker and then the defender; a leader result writes the attacker and then the leader.
        /// </summary>
        public static void Apply(Duel duel, CombatPerSlotResult result)
        {
            var characterResult = result as CombatPerSlotCharacterResult;
            if (characterResult != null)
            {
                Apply(duel, characterResult.Attacker);
                Apply(duel, characterResult.Defender);
            }

            var leaderResult = result as CombatPerSlotLeaderResult;
            if (leaderResult != null)
            {
                Apply(duel, leaderResult.Attacker);
                // The leader's HP is set to HpRemains outright, not reduced by Damage.
                duel.GetPlayer(leaderResult.Leader.PlayerNo).HP = leaderResult.Leader.HpRemains;
                // The last attacker name changes only when damage was dealt, so a zero-damage hit
                // keeps the previous name.
                if (leaderResult.Leader.Damage > 0)
                {
                    duel.LastAttackerName = leaderResult.Attacker.CardName;
                }
            }
        }

        private static void Apply(Duel duel, CombatCharacterResult result)
        {
            // A character no longer on the battlefield is skipped. HP is written as given, and a
            // character at 0 is not removed here.
            var character = duel.Battlefield.FindCharacter(result.CardID);
            if (character != null)
            {
                character.Hp = result.Hp;
            }
        }
    }
}
