using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    /// <summary>
    /// How the game drives a duel. An action is checked with ValidateAction, turned into
    /// executions with ProcessAction, and each execution is applied with ProcessDuelExecution;
    /// then TriggerProcessor.ProcessTrigger is run and its executions applied until it returns
    /// none or the duel ends. ExecuteAction does all of that and returns every execution applied,
    /// in order, for whoever shows or sends them.
    /// </summary>
    public static class DuelProcessor
    {
        public static bool ValidateAction(Duel duel, IDuelAction action)
        {
            return action != null && action.Validate(duel);
        }

        public static List<IExecution> ProcessAction(Duel duel, IDuelAction action)
        {
            return action.Process(duel);
        }

        public static void ProcessDuelExecution(Duel duel, IExecution execution)
        {
            execution.Execute(duel);
        }

        /// <summary>
        /// Applies a valid action and everything it sets off. Returns nothing, and changes nothing,
        /// for an invalid one.
        /// </summary>
        public static List<IExecution> ExecuteAction(Duel duel, IDuelAction action)
        {
            var applied = new List<IExecution>();
            if (!ValidateAction(duel, action))
            {
                return applied;
            }

            foreach (var execution in ProcessAction(duel, action))
            {
                ProcessDuelExecution(duel, execution);
                applied.Add(execution);
            }

            List<IExecution> triggered;
            do
            {
                triggered = TriggerProcessor.ProcessTrigger(duel);
                foreach (var execution in triggered)
                {
                    ProcessDuelExecution(duel, execution);
                    applied.Add(execution);
                }
            } while (triggered.Count > 0 && !duel.IsDuelEnd);

            return applied;
        }

        /// <summary>
        /// The action that plays a hand card: an event card is used (on the target, or without one),
        /// a character card is recruited on the target slot. The slot machine duel has its own
        /// event card use.
        /// </summary>
        public static IDuelAction CreateUseCardAction(DuelType duelType, PlayerNo playerNo, int cardId, SlotEnum? targetSlotEnum, CardType cardType)
        {
            if (cardType == CardType.EventCard)
            {
                if (duelType.IsSlotMachineMode())
                {
                    return new SlotPvpUseActionCard(playerNo, cardId, targetSlotEnum);
                }
                return new DuelActionUseActionCard(playerNo, cardId, targetSlotEnum);
            }

            if (cardType.IsCharacterCard() && targetSlotEnum.HasValue)
            {
                return new DuelActionRecruitCharacter(playerNo, cardId, targetSlotEnum.Value);
            }
            return null;
        }

        /// <summary>
        /// The slots the hand card may be played on now.
        /// </summary>
        public static List<Slot> GetValidatedSlotList(Duel duel, PlayerNo playerNo, int cardId)
        {
            var card = duel.FindCardDesc(cardId);
            if (card == null)
            {
                return new List<Slot>();
            }
            var cardType = duel.CardFactory.GetCardData(card).cardType;
            return duel.Battlefield.GetSlotEnumList()
                .Where(slotEnum => ValidateAction(duel, CreateUseCardAction(duel.DuelType, playerNo, cardId, slotEnum, cardType)))
                .Select(duel.Battlefield.GetSlot).ToList();
        }

        public static List<Slot> GetMovableSlotList(Duel duel, PlayerNo playerNo, SlotEnum slotEnum)
        {
            return duel.Battlefield.GetSlotEnumList()
                .Where(end => new DuelActionMoveCharacter(playerNo, slotEnum, end).Validate(duel))
                .Select(duel.Battlefield.GetSlot).ToList();
        }

        public static bool IsCharacterMovable(Duel duel, PlayerNo playerNo, SlotEnum slotEnum)
        {
            return GetMovableSlotList(duel, playerNo, slotEnum).Count > 0;
        }

        public static bool IsNonTargetingEventCardUsable(Duel duel, PlayerNo playerNo, int cardId)
        {
            return ValidateAction(duel, CreateUseCardAction(duel.DuelType, playerNo, cardId, null, CardType.EventCard));
        }

        /// <summary>
        /// The slots an event card's effect would reach with mainTarget chosen.
        /// </summary>
        public static List<SlotEnum> GetTargettingFilterEffectRange(Duel duel, PlayerNo usePlayerNo, SlotEnum mainTarget, int cardId, TriggerData triggerData)
        {
            if (triggerData.TargettingData == null)
            {
                return new List<SlotEnum> { mainTarget };
            }
            var info = new UsedEventCardInfo(usePlayerNo, cardId, mainTarget);
            return Targetting.GetActionCardTargets(duel, cardId, usePlayerNo, triggerData, info)
                .Where(target => target.SlotEnum.HasValue).Select(target => target.SlotEnum.Value).ToList();
        }

        /// <summary>
        /// Whether the player may end the main phase now.
        /// </summary>
        public static bool CheckSkipButtonStatus(Duel duel, PlayerNo playerNo)
        {
            return new DuelActionEndMainPhase(playerNo, false).Validate(duel);
        }
    }
}
