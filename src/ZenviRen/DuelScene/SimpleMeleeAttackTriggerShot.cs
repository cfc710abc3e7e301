/*
 * Builds a melee combo in which the source character attacks each target slot in turn, using its
 * melee data for the given attack type. After a start effect and AttackStartTime, each target gets
 * an attack message. A hit message follows once backstep and advance have elapsed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using EvtaRel.Duel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SimpleMeleeAttackTriggerShot : TriggerShotBase
    {
        public SimpleMeleeAttackTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int fromId, string fromName, MeleeAttackType type) : base(trigger)
        {
            // Presentation data is looked up by the source's name, while the attack message
            // identifies the card by fromId.
            CharacterCommon common = CardDataRepository.GetCardPresentationData(fromName).Common;
            MeleeAttack attack = common.MeleeData.GetData(type, false);

            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, HitBlinkList = targets, Trigger = trigger });
            duration += timing["AttackStartTime"];

            for (int i = 0; i < targets.Count; i++)
            {
                var target = targets[i];

                var attackMessage = new CharacterMeleeAttackMessage()
                {
                    CardID = fromId,
                    PresentationData = attack,
                    TargetSlotEnum = (int)target.SlotEnum,
                    ShowRedBlink = false,
                };

                messages.Add(duration, attackMessage);
                duration += attack.Backstep.BackstepDuration;
                duration += attack.Advance.AdvanceDuration;
                messages.Add(duration, new SimpleMeleeAttackTriggerMessage(){From = from, Target = target, Trigger = trigger});

                // The last target adds only 0.1 instead of the return time. With AttackStartTime
                // 0.3, backstep 0.2, advance 0.3, return 0.25 and two targets, hits fall at 0.8
                // and 1.55 and the shot ends at 1.65.
                if (i == targets.Count - 1)
                {
                    duration += 0.1f;
                }
                else
                {
                    duration += attack.Return.ReturnDuration;
                }
            }

        }


    }
}
