/*
 * Queues a start effect and the trigger's message from a single source slot with no targets.
 * Duration is then advanced by the TotalDuration entry of the trigger timing.
 */
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SurturTriggerShot : TriggerShotBase
    {
        public SurturTriggerShot(TriggerPresentationData trigger, Slot from) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger});

            messages.Add(duration, new SurturTriggerMessage() { From = from, Trigger = trigger});

            duration += timing["TotalDuration"];


        }


    }
}
