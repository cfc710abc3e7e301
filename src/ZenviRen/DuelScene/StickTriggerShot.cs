/*
 * Builds a melee combo in which the source character hits each target slot in turn, always with
 * its Sword melee data. After a start effect and AttackStartTime, each target gets an attack
 * message, then a hit message once backstep and advance have elapsed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class StickTriggerShot : TriggerShotBase
    {

        public StickTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int fromId, string fromName) : base(trigger)
        {
            CharacterCommon common = CardDataRepository.GetCardPresentationData(fromName).Common;
            MeleeAttack attack = common.MeleeData.GetData(MeleeAttackType.Sword, false);

            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });
            duration += timing["AttackStartTime"];

            // With an empty target list, duration stops at AttackStartTime and only the start
            // effect is queued.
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
                messages.Add(duration, new StickTriggerMessage() { From = from, Target = target, Trigger = trigger });

                // The final target adds 0.1 rather than the return time. With AttackStartTime 0.2,
                // backstep 0.1, advance 0.4, return 0.3 and two targets, hits fall at 0.7 and 1.5
                // and the shot ends at 1.6.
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
