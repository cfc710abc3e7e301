/*
 * Builds the timed presentation for a trigger that acts on target slots. A start effect that
 * blinks the targets and the trigger's own message are both queued at the starting duration.
 * Duration is then advanced through the whole scale, up, down and return sequence read from the
 * timing table.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class AntManTriggerShot : TriggerShotBase
    {
        public AntManTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });

            messages.Add(duration, new AntManTriggerMessage() { From = from, Targets = targets, Trigger = trigger });

            // All eight timing keys are summed, so duration ends after the return-scale phase.
            // Every key must exist in TriggerTiming.
            duration += timing["EffectStartTime"] + timing["ScaleDuration"] + timing["ScaleHoldTime"];
            duration += timing["UpDuration"] + timing["UpHoldTime"] + timing["DownDuration"] + timing["DownHoldTime"];
            duration += timing["ReturnScaleDuration"];


        }


    }
}
