/*
 * Turns a string parameter table from data into a concrete SlotCondition, and wraps adding or
 * removing a condition into lists of IExecution steps for a Duel. Create picks the condition type
 * by the exact text under the Condition key. The two list builders fix the order in which the
 * condition's own side effects and the set or remove step are queued.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public static class SlotConditionFactory
    {
        public static SlotCondition Create(Duel duel, int sourceId, int conditionId, Dictionary<string, string> parameters)
        {
            // A Duration of 0 is stored as null, the same as having no Duration key at all.
            int? duration = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = int.Parse(parameters[ParamType.Duration.ToString()]);

                if (duration == 0)
                {
                    duration = null;
                }
            }

            // A missing Condition key throws KeyNotFoundException, a non-numeric value makes
            // int.Parse throw FormatException, and a name not listed here falls through to return
            // null. The case labels must match the data text exactly as written.
            switch (parameters[ParamType.Condition.ToString()])
            {
                case "SupplyBox":
                    int[] enhanceValues = new int[]
                    {
                        int.Parse(parameters[ParamType.HpEnhance.ToString()]),
                        int.Parse(parameters[ParamType.AttackEnhance.ToString()])
                    };
                    // One random index chooses both the BoxType and the bonus: index 0 takes the
                    // HpEnhance value and index 1 the AttackEnhance value.
                    Array values = Enum.GetValues(typeof (SupplyBox.BoxType));
                    {
                        int random = new Random().Next(values.Length);
                        return new SupplyBox(sourceId, conditionId, (SupplyBox.BoxType) random,
                            enhanceValues[random]);
                    }
                case "DamageOverTimeSlotCondntion":
                {
                    int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
                    return new DamageOverTimeSlotCondition(sourceId, conditionId, duration, damage, SlotFloorEffect.Flame);
                }
                case "SlotShieldCondition":
                    return new SlotShieldCondition(sourceId, conditionId, duration);
                case "HealOverTimeSlotCondntion":
                {
                    int healValue = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
                    return new HealOverTimeSlotCondition(sourceId, conditionId, duration, healValue);
                }
                case "BombTrapCondition":
                    int randomMinDamage = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
                    int randomMaxDamage = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
                    {
                        // Random.Next excludes its upper bound, hence the + 1. With a minimum of
                        // 10 and a maximum of 20, the damage ranges over 10 to 20 inclusive.
                        int randomDamage = new Random().Next(randomMinDamage, randomMaxDamage + 1);
                        return new BombTrapCondition(sourceId, conditionId, randomDamage);
                    }
            }
            return null;
        }

        /// <summary>
        /// An id that is not on the slot yields an empty list. Otherwise the condition's removal
        /// effects are queued before the step that takes it off the slot.
        /// </summary>
        public static List<IExecution> CreateRemoveSlotConditionExecutions(Duel duel, SlotEnum slotEnum, int conditionId)
        {
            var executions = new List<IExecution>();
            var slot = duel.Battlefield.GetSlot(slotEnum);
            var condition = slot.FindConditionById(conditionId);
            if (condition != null)
            {
                executions.AddRange(condition.ProcessRemoveCondition(duel, slotEnum));
                executions.Add(new RemoveSlotCondition(slotEnum, conditionId));
            }

            return executions;
        }

        /// <summary>
        /// Here the set step comes first, followed by the effects the condition produces when it is
        /// added.
        /// </summary>
        public static List<IExecution> CreateSetSlotConditionExecution(Duel duel, SlotEnum slotEnum, SlotCondition slotCondition)
        {
            List<IExecution> executions = new List<IExecution>();
            executions.Add(new SetSlotCondition(slotEnum, slotCondition));
            executions.AddRange(slotCondition.ProcessAddCondition(duel,slotEnum));
            return executions;
        }
    }
}
