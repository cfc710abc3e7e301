/*
 * Queues a start effect, places the cosmic cube drop execution at ResourceDownStartTime, and
 * queues the trigger's message at the current duration. Duration is then advanced to
 * IncreseStatusStartTime.
 */
using EvtaRel.Duel;
using Newtonsoft.Json;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class UltronTriggerShot : TriggerShotBase
    {


        public UltronTriggerShot(Duel duel, TriggerPresentationData trigger, Slot from, SetPlayerResourceCount dropCosmicCubeExecution) : base(trigger)
        {
            var timing = trigger.TriggerTiming;


            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger });

            //큐브 드롭
            float execStrtTime = timing["ResourceDownStartTime"];
            // The drop's start time comes straight from the timing table rather than from
            // duration. Merge's result is not stored, so duration is unchanged by it.
            Merge(dropCosmicCubeExecution, duel, execStrtTime);

            messages.Add(duration, new DraxFranzyTriggerMessage() { From = from, Trigger = trigger });



            duration += timing["IncreseStatusStartTime"];




        }
    }
}
