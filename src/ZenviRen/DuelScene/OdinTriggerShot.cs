/*
 * Queues a start effect and the trigger message for the target slots, then waits
 * SlotRepairStartTime. Each of the trigger's executions is merged into the timeline in order, and
 * the shot ends AfterRepairDelay after the last one.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class OdinTriggerShot : UnrolledShotBase
    {
        public OdinTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution execution, Duel duel) : base(trigger)
        {
            var timing = trigger.TriggerTiming;


            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger });

            messages.Add(duration, new OdinTriggerMessage() { From = from, Trigger = trigger, Targets = targets });


            duration += timing["SlotRepairStartTime"];

            // Each Merge gets the running duration, and its result becomes the new duration. With
            // no executions, AfterRepairDelay follows SlotRepairStartTime directly.
            foreach (IExecution exe in execution.Executions)
            {
                duration = Merge(exe, duel, duration);
            }

            duration += timing["AfterRepairDelay"];

        }
    }
}
