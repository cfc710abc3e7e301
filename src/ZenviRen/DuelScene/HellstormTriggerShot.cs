/*
 * Queues a start effect and the trigger's message for the target slots, then advances duration
 * past HitStartTime by a fixed 0.1.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class HellstormTriggerShot : TriggerShotBase
    {
        public HellstormTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger});

            messages.Add(duration, new HellstormTriggerMessage() { From = from, Trigger = trigger, Targets = targets});

            // For example, HitStartTime 0.7 ends the shot 0.8 after its starting duration.
            duration += timing["HitStartTime"] + 0.1f;


        }


    }
}
