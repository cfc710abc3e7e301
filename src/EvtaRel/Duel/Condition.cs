/*
 * Defines the effects that attach to characters, players and battlefield areas, and the helpers
 * that turn adding or removing an effect into an ordered list of executions. Character and player
 * conditions expose add and remove hooks that return steps and default to empty lists; subclasses
 * fill them with flag, attack or card-availability steps. ConditionFactory builds the set sequence
 * with SetCondition ahead of the hook steps, and the remove sequence with the hook steps ahead of
 * RemoveCondition. Each Clone builds a new instance and copies ElapsedTurn separately, because no
 * constructor takes it.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// An effect attached to a character. Like SlotCondition, each hook returns the steps to run and
    /// changes nothing itself. A condition with a Duration is removed once ElapsedTurn reaches it.
    /// </summary>
    public abstract class Condition : ICloneable
    {
        /// <summary>
        /// ElapsedTurn is not a constructor parameter; after deserialization it is filled in
        /// through its public setter.
        /// </summary>
        [JsonConstructor]
        protected Condition(int sourceId, int conditionId, int? duration)
        {
            SourceId = sourceId;
            ConditionId = conditionId;
            Duration = duration;
        }

        [JsonProperty] public int SourceId { get; private set; }
        [JsonProperty] public int ConditionId { get; private set; }
        [JsonProperty] public int? Duration { get; private set; }
        /// <summary>
        /// ElapsedTurn starts at 0 for a newly made condition.
        /// </summary>
        [JsonProperty] public int ElapsedTurn { get; set; }

        /// <summary>
        /// The default hooks return new empty lists, so callers can AddRange the result without a
        /// null check.
        /// </summary>
        public virtual List<IExecution> ProcessAddCondition(Duel duel, Character character)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessRemoveCondition(Duel duel, Character character)
        {
            return new List<IExecution>();
        }

        public abstract object Clone();
    }

    /// <summary>
    /// Raises the character's attack while it lasts. Unless permanent, the attack drops back when
    /// the condition is removed.
    /// </summary>
    public class AttackEnhanceCondition : Condition
    {
        public AttackEnhanceCondition(int sourceId, int conditionId, int? duration, int enhanceValue, bool isPermanent)
            : base(sourceId, conditionId, duration)
        {
            EnhanceValue = enhanceValue;
            IsPermanent = isPermanent;
        }

        [JsonProperty] public int EnhanceValue { get; private set; }
        [JsonProperty] public bool IsPermanent { get; private set; }

        /// <summary>
        /// The trigger step comes before the attack change.
        /// </summary>
        public override List<IExecution> ProcessAddCondition(Duel duel, Character character)
        {
            var list = new List<IExecution>();
            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, character.CardId, ConditionStatus.Add));
            // The target value is fixed when the list is built: with Attack 3 and EnhanceValue 2,
            // the step carries 5 and a delta of 2.
            int attack = character.Attack + EnhanceValue;
            list.Add(new SetCharacterAtk(character.CardId, attack, EnhanceValue));
            return list;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, Character character)
        {
            var list = new List<IExecution>();
            list.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId, character.CardId, ConditionStatus.Remove));
            // A permanent enhancement keeps its raise after removal, so only the trigger step is
            // returned.
            if (!IsPermanent)
            {
                // This subtracts from the attack current at removal, so other changes made in
                // between are kept: with Attack 6 and EnhanceValue 2, the step carries 4 and a
                // delta of -2.
                int attack = character.Attack - EnhanceValue;
                list.Add(new SetCharacterAtk(character.CardId, attack, -EnhanceValue));
            }
            return list;
        }

        public override object Clone()
        {
            var clone = new AttackEnhanceCondition(SourceId, ConditionId, Duration, EnhanceValue, IsPermanent);
            // ElapsedTurn is copied after construction because the constructor does not take it.
            clone.ElapsedTurn = ElapsedTurn;
            return clone;
        }
    }

    /// <summary>
    /// Remembers the characters the holder has brought onto the battlefield, most recent last.
    /// </summary>
    public class RecruitMarkCondition : Condition
    {
        /// <summary>
        /// The duration is always null here, and a null id list becomes an empty one.
        /// </summary>
        public RecruitMarkCondition(int sourceId, int conditionId, List<int> recruitCharacterIdList)
            : base(sourceId, conditionId, null)
        {
            RecruitCharacterIdList = recruitCharacterIdList ?? new List<int>();
        }

        [JsonProperty] public List<int> RecruitCharacterIdList { get; private set; }

        public override object Clone()
        {
            // The id list is copied, so adding recruits to the clone leaves the original's list
            // unchanged.
            var clone = new RecruitMarkCondition(SourceId, ConditionId, new List<int>(RecruitCharacterIdList));
            clone.ElapsedTurn = ElapsedTurn;
            return clone;
        }
    }

    /// <summary>
    /// An effect over a set of slots, kept by the battlefield. Characters standing in the area while
    /// it lasts receive AttackEnhance.
    /// </summary>
    public class AreaCondition : ICloneable
    {
        /// <summary>
        /// This class does not derive from Condition and has no hooks, but it carries the same id,
        /// duration and ElapsedTurn fields; a null area becomes an empty list.
        /// </summary>
        [JsonConstructor]
        public AreaCondition(int sourceId, int conditionId, int? duration, List<SlotEnum> area, int attackEnhance)
        {
            SourceId = sourceId;
            ConditionId = conditionId;
            Duration = duration;
            Area = area ?? new List<SlotEnum>();
            AttackEnhance = attackEnhance;
        }

        [JsonProperty] public int SourceId { get; private set; }
        [JsonProperty] public int ConditionId { get; private set; }
        [JsonProperty] public int? Duration { get; private set; }
        [JsonProperty] public List<SlotEnum> Area { get; private set; }
        [JsonProperty] public int AttackEnhance { get; private set; }
        [JsonProperty] public int ElapsedTurn { get; set; }

        public object Clone()
        {
            // The Area list is copied, so changing the clone's area leaves the original's
            // unchanged.
            var clone = new AreaCondition(SourceId, ConditionId, Duration, new List<SlotEnum>(Area), AttackEnhance);
            clone.ElapsedTurn = ElapsedTurn;
            return clone;
        }
    }

    /// <summary>
    /// An effect attached to a player. The hooks return the steps to run.
    /// </summary>
    public abstract class PlayerCondition : ICloneable
    {
        [JsonConstructor]
        protected PlayerCondition(int sourceId, int conditionId, int? duration)
        {
            SourceId = sourceId;
            ConditionId = conditionId;
            Duration = duration;
        }

        [JsonProperty] public int SourceId { get; private set; }
        [JsonProperty] public int ConditionId { get; private set; }
        [JsonProperty] public int? Duration { get; private set; }
        [JsonProperty] public int ElapsedTurn { get; set; }

        /// <summary>
        /// Like the character hooks, these default to empty step lists.
        /// </summary>
        public virtual List<IExecution> ProcessAddCondition(Duel duel, Player player)
        {
            return new List<IExecution>();
        }

        public virtual List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
        {
            return new List<IExecution>();
        }

        public abstract object Clone();
    }

    /// <summary>
    /// The player cannot use event cards while it lasts.
    /// </summary>
    public class CanNotUseEventCardCondition : PlayerCondition
    {
        public CanNotUseEventCardCondition(int sourceId, int conditionId, int? duration)
            : base(sourceId, conditionId, duration)
        {
        }

        /// <summary>
        /// Adding sets the player flag and removing unsets it.
        /// </summary>
        public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
        {
            return new List<IExecution> { new SetPlayerFlag(player.PlayerNo, PlayerFlag.CanNotUseEventCard) };
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
        {
            return new List<IExecution> { new UnsetPlayerFlag(player.PlayerNo, PlayerFlag.CanNotUseEventCard) };
        }

        public override object Clone()
        {
            return new CanNotUseEventCardCondition(SourceId, ConditionId, Duration) { ElapsedTurn = ElapsedTurn };
        }
    }

    /// <summary>
    /// The player cannot discard cards while it lasts.
    /// </summary>
    public class CantNotDiscardCondition : PlayerCondition
    {
        public CantNotDiscardCondition(int sourceId, int conditionId, int? duration)
            : base(sourceId, conditionId, duration)
        {
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
        {
            // This follows the same set-on-add, unset-on-remove pattern for the discard flag.
            return new List<IExecution> { new SetPlayerFlag(player.PlayerNo, PlayerFlag.CantNotDiscard) };
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
        {
            return new List<IExecution> { new UnsetPlayerFlag(player.PlayerNo, PlayerFlag.CantNotDiscard) };
        }

        public override object Clone()
        {
            return new CantNotDiscardCondition(SourceId, ConditionId, Duration) { ElapsedTurn = ElapsedTurn };
        }
    }

    /// <summary>
    /// One card in the player's hand cannot be used until the condition goes.
    /// </summary>
    public class CanNotUseTargetCardCondition : PlayerCondition
    {
        /// <summary>
        /// CardId names the card that is locked, not the card that placed the condition; the
        /// duration is always null.
        /// </summary>
        public CanNotUseTargetCardCondition(int sourceId, int conditionId, int cardId)
            : base(sourceId, conditionId, null)
        {
            CardId = cardId;
        }

        [JsonProperty] public int CardId { get; private set; }

        public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
        {
            // The card is made unavailable on add and available again on remove.
            return new List<IExecution> { new SetCardAvailable(CardId, false) };
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
        {
            return new List<IExecution> { new SetCardAvailable(CardId, true) };
        }

        public override object Clone()
        {
            return new CanNotUseTargetCardCondition(SourceId, ConditionId, CardId) { ElapsedTurn = ElapsedTurn };
        }
    }

    /// <summary>
    /// Counts up cosmic explosion stacks on the player.
    /// </summary>
    public class StackCosmicExplosionCondition : PlayerCondition
    {
        public StackCosmicExplosionCondition(int sourceId, int conditionId, int value)
            : base(sourceId, conditionId, null)
        {
            Value = value;
        }

        /// <summary>
        /// Value has a public setter so stacks can be changed in place; with no hook overrides,
        /// adding or removing this condition produces no steps of its own.
        /// </summary>
        [JsonProperty] public int Value { get; set; }

        public override object Clone()
        {
            return new StackCosmicExplosionCondition(SourceId, ConditionId, Value) { ElapsedTurn = ElapsedTurn };
        }
    }

    /// <summary>
    /// Builds the ConditionChanged trigger step and the full set or remove sequences; the two
    /// trigger overloads differ only in how they find the target slot.
    /// </summary>
    public static class ConditionFactory
    {
        public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceId, int conditionId, SlotEnum slotEnum, ConditionStatus status)
        {
            var slot = duel.Battlefield.GetSlot(slotEnum);
            // The slot-based overload always puts exactly one target in the list.
            var targets = new List<TargetInfo> { TargetInfo.ConvertSlotToTargetInfo(slot) };
            return Create(duel, sourceId, conditionId, targets, status);
        }

        public static ConditionTriggerExecution CreateConditionTriggerExecution(Duel duel, int sourceId, int conditionId, int cardId, ConditionStatus status)
        {
            var targets = new List<TargetInfo>();
            // When the card is not on the battlefield, the target list stays empty, but the
            // trigger step is still created.
            var slot = duel.Battlefield.FindSlot(cardId);
            if (slot != null)
            {
                targets.Add(TargetInfo.ConvertSlotToTargetInfo(slot));
            }
            return Create(duel, sourceId, conditionId, targets, status);
        }

        private static ConditionTriggerExecution Create(Duel duel, int sourceId, int conditionId, List<TargetInfo> targets, ConditionStatus status)
        {
            // A negative source id skips the lookup and becomes -1 with an empty name: sourceId -5
            // gives -1 and "". A source id with no card also gives an empty name.
            var sourceDesc = sourceId < 0 ? null : duel.FindCardDesc(sourceId);
            string sourceName = sourceDesc == null ? string.Empty : sourceDesc.Name;
            return new ConditionTriggerExecution(sourceId < 0 ? -1 : sourceId, sourceName, conditionId, targets,
                EvtaRel.Data.TriggerType.ConditionChanged, status);
        }

        /// <summary>
        /// The condition is attached first, then its own add steps follow.
        /// </summary>
        public static List<IExecution> CreateSetConditionExecution(Duel duel, int cardId, Condition condition)
        {
            var list = new List<IExecution>();
            list.Add(new SetCondition(cardId, condition));
            // The add hook runs only for a character that is on the battlefield; otherwise the
            // list holds only SetCondition.
            var character = duel.Battlefield.FindCharacter(cardId);
            if (character != null)
            {
                list.AddRange(condition.ProcessAddCondition(duel, character));
            }
            return list;
        }

        /// <summary>
        /// The condition's removal steps run while it is still attached; then it is taken off.
        /// </summary>
        public static List<IExecution> CreateRemoveConditionExecution(Duel duel, int cardId, Condition condition)
        {
            var list = new List<IExecution>();
            // If the character is not on the battlefield, no hook steps are added.
            var character = duel.Battlefield.FindCharacter(cardId);
            if (character != null)
            {
                list.AddRange(condition.ProcessRemoveCondition(duel, character));
            }
            // RemoveCondition is always added, even when the character was not found, and it
            // removes by id.
            list.Add(new RemoveCondition(cardId, condition.ConditionId));
            return list;
        }
    }
}
