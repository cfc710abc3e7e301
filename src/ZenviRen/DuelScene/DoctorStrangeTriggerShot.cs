/*
 * Builds a presentation in which slots disappear and reappear. It queues a start effect and a
 * message carrying the deduplicated target slots and, for reappearing slots, their resource
 * counts. The disappear executions are merged after SlotEndTime, and the appear executions after a
 * further wait.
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
    public class DoctorStrangeTriggerShot : UnrolledShotBase
    {

        public DoctorStrangeTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<IExecution> disappearList, List<IExecution> appearList, Duel duel) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            BattlefieldModule battlefieldModule = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            messages.Add(duration, new TriggerStartEffect() { From = from , Trigger = trigger});

            HashSet<Slot> targetSlotSet = new HashSet<Slot>();
            Dictionary<Slot, int> targetSlotWithResource = new Dictionary<Slot, int>();
            foreach(var target in targets)
            {
                targetSlotSet.Add(target);
            }

            // Only SetSlotCondition executions count. The resource is read from the duel's logical
            // slot and stored under the matching BattlefieldModule slot, only when above zero. A
            // later execution for the same slot replaces the earlier count.
            foreach(var appearExe in appearList)
            {

                SetSlotCondition setSlotCondition = appearExe as SetSlotCondition;

                if(setSlotCondition != null)
                {
                    int resource = duel.Battlefield.GetSlot(setSlotCondition.SlotEnum).GetResource();

                    if (resource > 0)
                    {
                        targetSlotWithResource.AddOrUpdate(battlefieldModule.GetSlot(setSlotCondition.SlotEnum), resource);
                    }


                }
            }

            messages.Add(duration, new DoctorStrangeTriggerMessage() { Trigger = trigger, From = from, InTargets = targetSlotSet, OutTargets = targetSlotWithResource});

            duration += timing["SlotEndTime"];

            foreach (IExecution exe in disappearList)
            {
                // Each Merge receives the running duration and its result replaces it, so
                // executions are chained in list order.
                duration = Merge(exe, duel, duration);
            }
            // SlotEndTime is subtracted because it was already added above. For example, disappear
            // merges ending at 1.5, Duration 2.0 and SlotEndTime 1.0 give 1.5 + 2.0 + 0.8 − 1.0 =
            // 3.3.
            duration += trigger.Duration + 0.8f - timing["SlotEndTime"];

            foreach (IExecution exe in appearList)
            {
                duration = Merge(exe, duel, duration);
            }

        }
    }
}
