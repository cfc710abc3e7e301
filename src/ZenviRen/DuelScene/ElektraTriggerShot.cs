/*
 * Builds a sequence in which the source character strikes each target in turn, using its Sword
 * melee data. After two start effects and a pre-message, each target gets an attack message, a
 * slash message at contact and an optional hit callback. A post-message closes the shot, and slash
 * effects alternate direction between targets.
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
    public class ElektraTriggerShot : TriggerShotBase
    {
        public ElektraTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,string fromName , int fromId,Action<Slot,float> onHitAction=null) : base(trigger)
        {
            // This start effect blinks targets as hits without trigger data. The second start
            // effect, queued at the same time, blinks them as effect targets and carries the
            // trigger.
            messages.Add(duration, new TriggerStartEffect() { From = from, HitBlinkList = targets, Trigger=null });

            MeleeAttackType type = MeleeAttackType.Sword;
            MeleeAttack attack = CardDataRepository.GetCardPresentationData(fromName).Common.MeleeData.GetData(type, false);

            var timing = trigger.TriggerTiming;


            messages.Add(duration, new TriggerStartEffect() { From = from, EffectBlinkList = targets, Trigger = trigger});
            duration += timing["EffectStartTime"];

            messages.Add(duration, new ElecktraPreTriggerMessage() { From = from, Trigger = trigger });
            duration += timing["BlackDuration"];

            var reverse = false;
            // With EffectStartTime 0.5, BlackDuration 0.4, backstep 0.2, advance 0.3, return 0.25,
            // HitDelay 0.1 and two targets: attacks fall at 0.9 and 1.75, slashes at 1.4 and 2.25,
            // the post-message at 2.6, and the end at 3.0.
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
                messages.Add(duration, new SimpleSlashTriggerMessage() { From = from, Target = target, Trigger = trigger, ReverseEffect = reverse });

                // The callback gets the contact time so the caller can schedule hit handling
                // there. It is skipped when no callback is passed.
                onHitAction?.Invoke(target, duration);

                reverse = !reverse;

                duration += attack.Return.ReturnDuration;
                duration += timing["HitDelay"];
            }

            // With no targets, this follows directly after the pre-message plus BlackDuration.
            messages.Add(duration, new ElecktraPostTriggerMessage() { From = from, Trigger = trigger });
            duration += timing["BlackDuration"];
           
        }


    }
}
