/*
 * Queues a start effect that blinks the target slots, and the trigger's own message. Neither names
 * a source slot. Duration is then advanced by the TotalDuration entry of the trigger timing.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class FlamesOfTheFaltineTriggerShot : TriggerShotBase
    {
        public FlamesOfTheFaltineTriggerShot(TriggerPresentationData trigger, List<Slot> targets, TriggerExecution execution, Duel duel) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { Trigger = trigger, HitBlinkList = targets});

            messages.Add(duration, new FlamesOfTheFaltineTriggerMessage() { Trigger = trigger, Targets = targets });

            duration += timing["TotalDuration"];





        }


    }
}
