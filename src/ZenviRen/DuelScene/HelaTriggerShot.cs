/*
 * Queues a start effect from the source slot and a message aimed at leaders instead of slots, then
 * advances duration to LeaderHitStartTime.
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
    public class HelaTriggerShot : TriggerShotBase
    {
        public HelaTriggerShot(TriggerPresentationData trigger, Slot from, List<Leader> targets) : base(trigger)
        {


            // This start effect sets neither Trigger nor a blink list.
            messages.Add(duration, new TriggerStartEffect() { From = from });
            messages.Add(duration, new HelaTriggerMessage() { From = from, Trigger = trigger, LeaderTargets = targets });

            duration += trigger.TriggerTiming["LeaderHitStartTime"];
        }
    }
}
