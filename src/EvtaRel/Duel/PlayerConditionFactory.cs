/*
 * Builds player conditions from string parameters, and turns adding or removing a condition into
 * ordered lists of executions for the duel. Create reads the required Condition entry and the
 * optional Duration entry. It returns a concrete PlayerCondition, or null when the name is unknown
 * or the target's hand is empty. The two execution helpers pair the condition's own add or remove
 * hook with the execution that stores it on the player or drops it, in opposite orders.
 */
using System.Collections.Generic;
using System;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Action;

namespace EvtaRel.Duel
{
    public static class PlayerConditionFactory
    {
        public static PlayerCondition Create(Duel duel, int sourceId, int conditionId, TargetInfo target,
            Dictionary<string, string> parameters)
        {
            // Stays null without a Duration entry; an explicit 0 is also turned back into null, so
            // the two cases give the same result.
            int? duration = null;

            if (parameters.ContainsKey("Duration"))
            {
                duration = int.Parse(parameters["Duration"]);

                if (duration.Value == 0)
                {
                    duration = null;
                }
            }

            // The Dictionary indexer throws KeyNotFoundException when Condition is absent; only
            // Duration is optional.
            string condition = parameters["Condition"];
            switch (condition)
            {
                case "CanNotUseEventCard":
                    return new CanNotUseEventCardCondition(sourceId, conditionId, duration);

                case "CantNotDiscard":
                    return new CantNotDiscardCondition(sourceId, conditionId, duration);

                case "CanNotUseTargetCard":
                {
                    Player player = duel.GetPlayer(target.PlayerNo);
                    Hand hand = player.GetHand();
                    List<int> handCardIdList = hand.CardIdList;

                    if (handCardIdList.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        // Random.Next excludes its upper bound, so with 3 cards in hand the index
                        // is 0, 1 or 2; Duration is not passed to this condition.
                        int cardId = handCardIdList[RANDOM.Next(0, handCardIdList.Count)];
                        return new CanNotUseTargetCardCondition(sourceId, conditionId, cardId);
                    }
                }

                case "StackCosmicExplosionCondition":
                {
                    return new StackCosmicExplosionCondition(sourceId, conditionId, 0);
                }
            }

            return null;
        }

        public static List<IExecution> CreateSetConditionExecution(Duel duel, PlayerNo playerNo,
            PlayerCondition condition)
        {
            List<IExecution> list = new List<IExecution>();

            // SetPlayerCondition goes into the list ahead of the executions from the condition's
            // ProcessAddCondition.
            list.Add(new SetPlayerCondition(playerNo, condition));

            Player player = duel.GetPlayer(playerNo);
            list.AddRange(condition.ProcessAddCondition(duel, player));

            return list;
        }

        public static List<IExecution> CreateRemoveConditionExecution(Duel duel, PlayerNo pno, PlayerCondition condition)
        {
            List<IExecution> list = new List<IExecution>();

            Player player = duel.GetPlayer(pno);
            list.AddRange(condition.ProcessRemoveCondition(duel, player));
            // Placed after the condition's ProcessRemoveCondition executions, the reverse of the
            // order used when setting.
            list.Add(new RemovePlayerCondition(pno, condition.ConditionId));

            return list;
        }

        private static System.Random RANDOM = new System.Random();
    }
}
