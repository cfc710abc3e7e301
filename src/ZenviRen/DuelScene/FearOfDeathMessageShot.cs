/*
 * Builds a timed sequence of FearOfDeathMessage presentations for four battlefield areas and fits
 * HP-change shots into it. First, each inner SetCharacterHp execution that yields a shot is keyed
 * by its card's slot. Targets without a character are dropped. Then, for each of four anchor
 * slots, the remaining targets near the anchor are claimed and a message is added at the current
 * duration. The duration advances and the claimed targets' HP shots are merged. messages, duration
 * and Merge come from UnrolledShotBase.
 */
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using System;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    public class FearOfDeathMessageShot : UnrolledShotBase
    {
        public FearOfDeathMessageShot(Duel duel, TriggerPresentationData triggerData, string fromName, List<Slot> targets, List<IExecution> innerExecutions) : base(triggerData)
        {
            var calcShots = new EnumDictionary<SlotEnum, PresentationShotBase>();

            BattlefieldModule battlefield = GameSystem.FindModule<BattlefieldModule>();

            float revealTiming = PresentationTimingConstants.TriggerBasic;
            foreach (var inner in innerExecutions)
            {
                var query = new PresentationShotFactoryBase.QueryShot(inner, duel);
                // A shot is kept only when the query succeeds and the execution is a
                // SetCharacterHp, whose card id finds its slot.
                if (query.Query(null) && inner is SetCharacterHp)
                {
                    SetCharacterHp setCharacterHp = inner as SetCharacterHp;
                    var slotEnum = battlefield.GetSlot(setCharacterHp.CardId).SlotEnum;
                    calcShots.Add(slotEnum, query.Shot);
                }
            }

            SlotEnum[] area = new SlotEnum[] { SlotEnum.Slot4, SlotEnum.Slot11, SlotEnum.Slot5, SlotEnum.Slot10 };


            // This removes entries from the caller's list, not from a copy.
            targets.RemoveAll(t => t.Character == null);
            for (int i = 0; i < area.Length; ++i)
            {
                List<Slot> deliverTargets = new List<Slot>();
                // The loop runs backwards so that removing an entry does not skip the next one. A
                // target taken by an earlier area is never offered to a later one.
                for (int targetIndex = targets.Count - 1; targetIndex >= 0; --targetIndex)
                {
                    // For an anchor with index n, a target matches at n, n+1, n-3 or n-2; anchor
                    // 7, for example, claims 7, 8, 4 and 5.
                    if (targets[targetIndex].Index == area[i].GetIndex() ||
                        targets[targetIndex].Index == area[i].GetIndex() + 1 ||
                        targets[targetIndex].Index == area[i].GetIndex() - 3 ||
                        targets[targetIndex].Index == area[i].GetIndex() - 2
                        )
                    {
                        deliverTargets.Add(targets[targetIndex]);
                        targets.Remove(targets[targetIndex]);
                    }
                }

                // A message is added even when no target matched, keyed by the area's start time.
                messages.Add(duration, new FearOfDeathMessage() { Trigger = triggerData, Targets = deliverTargets, Area = battlefield.GetSlot(area[i]) });
                duration += revealTiming;

                // Every HP shot in the area merges at the same start time. duration takes the
                // value the last Merge returns; if there are no shots it stays at the message time
                // plus revealTiming.
                float calcDurationTarget = duration;
                foreach (var target in deliverTargets)
                {
                    PresentationShotBase shot;
                    if (calcShots.TryGetValue(target.SlotEnum, out shot))
                    {
                        duration = Merge(shot, calcDurationTarget);
                    }
                }
            }

        }
    }
}
