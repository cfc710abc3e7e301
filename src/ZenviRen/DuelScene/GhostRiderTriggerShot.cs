/*
 * Queues a start effect that blinks the targets, and a message carrying the targets, the origin
 * slot and the reverse flag. Reverse is false when omitted.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class GhostRiderTriggerShot : TriggerShotBase
    {
        public GhostRiderTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, Slot originSlot, bool reverse = false) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });

            messages.Add(duration, new GhostRiderTriggerMessage() { From = from, Trigger = trigger, Targets = targets, OriginSlot = originSlot, Reverse = reverse});

            // The shot's length is HitStartTime plus LastHitAfterDelay; for example, 0.6 and 0.4
            // give 1.0.
            duration += timing["HitStartTime"];
            duration += timing["LastHitAfterDelay"];


        }


    }
}
