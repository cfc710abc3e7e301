/*
 * Queues a start effect that blinks the target slots as effect targets, and the trigger's message
 * for them, neither with a source slot. Duration is then advanced to HealStartTime.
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
    public class RegenerativeSporeTriggerShot : TriggerShotBase
    {
        public RegenerativeSporeTriggerShot(TriggerPresentationData trigger, List<Slot> targets) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() {Trigger = trigger, EffectBlinkList = targets });

            messages.Add(duration, new RegenerativeSporeTriggerMessage() { Targets = targets, Trigger = trigger });

            duration += timing["HealStartTime"];

        }
    }
}
