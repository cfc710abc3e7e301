/*
 * Executions that record effects and conditions firing during a duel and the hand-card changes
 * they bring. A TriggerExecution holds the executions an effect produced and, when executed, runs
 * them in order on the same duel. GetPositions builds its LastPosition map from the battlefield
 * and the targets. The hand-card executions look their card up by id and set a flag on it,
 * SendTriggerEventCardInfo queues its info on the duel, and the other classes only carry values.
 */
using System.Collections.Generic;
using EvtaRel.Data;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// One effect firing: its source, the trigger that set it off, its targets, where the cards
    /// involved stood (LastPosition, card id to slot), and the executions it makes. Executing it
    /// executes them in order. HasBattleLog shows one battle log line for the whole effect.
    /// </summary>
    public class TriggerExecution : PresentationTriggerExecution
    {
        public readonly int SourceCardId;
        public readonly string SourceCardName;
        public readonly TriggerType TriggerType;
        public readonly ActionType ActionType;
        public readonly List<TargetInfo> Targets;
        public readonly Dictionary<int, SlotEnum> LastPosition;
        public readonly List<IExecution> Executions;
        public readonly PlayerNo PlayerNo;
        public readonly bool HasBattleLog;

        public TriggerExecution(int sourceCardId, string sourceCardName, TriggerType triggerType, ActionType actionType, List<TargetInfo> targets,
            Dictionary<int, SlotEnum> lastPosition, List<IExecution> executions, PlayerNo playerNo, bool hasBattleLog)
        {
            SourceCardId = sourceCardId;
            SourceCardName = sourceCardName;
            TriggerType = triggerType;
            ActionType = actionType;
            // Null arguments become empty collections, so Execute and readers can loop without
            // null checks, and an empty Executions list simply changes nothing.
            Targets = targets ?? new List<TargetInfo>();
            LastPosition = lastPosition ?? new Dictionary<int, SlotEnum>();
            Executions = executions ?? new List<IExecution>();
            PlayerNo = playerNo;
            HasBattleLog = hasBattleLog;
        }

        /// <summary>
        /// Records where the source and the character targets stand now.
        /// </summary>
        public static Dictionary<int, SlotEnum> GetPositions(Duel duel, int sourceCardId, List<TargetInfo> targets)
        {
            var positions = new Dictionary<int, SlotEnum>();
            // FindSlot locates the source on the battlefield; when it returns null the source gets
            // no entry.
            var source = duel.Battlefield.FindSlot(sourceCardId);
            if (source != null)
            {
                positions[sourceCardId] = source.SlotEnum;
            }
            // Unlike the constructor, this needs a non-null targets list, because a foreach over
            // null throws.
            foreach (var target in targets)
            {
                if (target.CharacterId.HasValue && target.SlotEnum.HasValue)
                {
                    // Targets lacking a character id or a slot are skipped. Targets are written
                    // after the source, so one with the source's id replaces its entry: source 10
                    // in slot A with targets (20, B) and (10, C) gives {10: C, 20: B}.
                    positions[target.CharacterId.Value] = target.SlotEnum.Value;
                }
            }
            return positions;
        }

        public override void Execute(Duel duel)
        {
            // List order matters: each execution sees the changes the earlier ones made to the
            // same duel.
            foreach (var execution in Executions)
            {
                execution.Execute(duel);
            }
        }
    }

    /// <summary>
    /// A condition being added, set off, or removed, for the presentation.
    /// </summary>
    public class ConditionTriggerExecution : ExecutionBase
    {
        public readonly int? SourceCardId;
        public readonly string SourceCardName;
        public readonly int ConditionId;
        public readonly List<TargetInfo> Targets;
        public readonly TriggerType TriggerType;
        public readonly ConditionStatus Status;

        public ConditionTriggerExecution(int? sourceCardId, string sourceCardName, int conditionId, List<TargetInfo> targets, TriggerType triggerType,
            ConditionStatus status)
        {
            SourceCardId = sourceCardId;
            SourceCardName = sourceCardName;
            ConditionId = conditionId;
            // Stored as given, so this list may be null, unlike TriggerExecution.Targets.
            Targets = targets;
            TriggerType = triggerType;
            Status = status;
        }
    }

    /// <summary>
    /// A change shown on a hand card.
    /// </summary>
    public abstract class HandCardUIExecution : ExecutionBase
    {
        /// <summary>
        /// Holds the fields every hand-card execution shares; each subclass decides in Execute what
        /// it changes on the card.
        /// </summary>
        public readonly int SourceCardId;
        public readonly string SourceCardName;
        public readonly TriggerType TriggerType;

        protected HandCardUIExecution(int sourceCardId, string sourceCardName, TriggerType triggerType)
        {
            SourceCardId = sourceCardId;
            SourceCardName = sourceCardName;
            TriggerType = triggerType;
        }
    }

    public class HandCardTriggerUIExecution : HandCardUIExecution
    {
        public readonly HandCardTriggerModifyType ModifyType;

        public HandCardTriggerUIExecution(int sourceCardId, string sourceCardName, TriggerType triggerType, HandCardTriggerModifyType modifyType)
            : base(sourceCardId, sourceCardName, triggerType)
        {
            ModifyType = modifyType;
        }

        public override void Execute(Duel duel)
        {
            var card = duel.FindCardDesc(SourceCardId);
            if (card == null) return;
            // A missing card means no change. Silence sets IsSilenced and any other modify type
            // sets IsDisposable; both only ever go to true here.
            if (ModifyType == HandCardTriggerModifyType.Silence) card.IsSilenced = true;
            else card.IsDisposable = true;
        }
    }

    public class HandCardCardAvailableUIExecution : HandCardUIExecution
    {
        public readonly bool IsAvailable;

        public HandCardCardAvailableUIExecution(int sourceCardId, string sourceCardName, TriggerType triggerType, bool isAvailable)
            : base(sourceCardId, sourceCardName, triggerType)
        {
            IsAvailable = isAvailable;
        }

        public override void Execute(Duel duel)
        {
            var card = duel.FindCardDesc(SourceCardId);
            // Unlike the trigger version, this can also turn availability off, copying IsAvailable
            // either way; a missing card means no change.
            if (card != null) card.IsCardAvailable = IsAvailable;
        }
    }

    /// <summary>
    /// Marks the executions of a trigger that used an event card it created.
    /// </summary>
    public class SendTriggerEventCardInfo : ExecutionBase
    {
        public readonly UsedTriggerEventCardInfo eventCardInfo;

        public SendTriggerEventCardInfo(UsedTriggerEventCardInfo eventCardInfo)
        {
            this.eventCardInfo = eventCardInfo;
        }

        public override void Execute(Duel duel)
        {
            // The queue receives the result of Clone, not the stored info, and hands entries back
            // first in, first out.
            duel.UsedTriggerEventCardInfos.Enqueue((UsedTriggerEventCardInfo)eventCardInfo.Clone());
        }
    }

    public class ShowTriggerBattleLogByIndex : ExecutionBase
    {
        public readonly string CardName;
        public readonly int Index;

        public ShowTriggerBattleLogByIndex(string cardName, int index)
        {
            CardName = cardName;
            Index = index;
        }
    }

    public class ActionCardTauntExecution : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<SlotEnum> SlotEnums;

        public ActionCardTauntExecution(PlayerNo playerNo, List<SlotEnum> slotEnums)
        {
            PlayerNo = playerNo;
            SlotEnums = slotEnums;
        }
    }
}
