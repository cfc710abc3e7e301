/*
 * Queues a start effect and message for the targets, then reserves time for hits spaced HitDelay
 * apart.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SifTriggerShot : TriggerShotBase
    {
        public SifTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration, new SifTriggerMessage() { From = from, Trigger = trigger, Targets = targets});

            // The length grows with the target count. HitStartTime 0.5, HitDelay 0.2 and three
            // targets give 0.5 + 0.6 + 0.1 = 1.2; with no targets the length is HitStartTime +
            // 0.1.
            duration += timing["HitStartTime"] + (timing["HitDelay"] * (float)targets.Count) + 0.1f;
        }


    }
}
