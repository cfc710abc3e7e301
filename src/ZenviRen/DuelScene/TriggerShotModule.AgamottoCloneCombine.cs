/*
 * Plays a three-stage clone effect on a schedule keyed by the trigger's timing table. At
 * EffectStartTime, one Start prefab per target spawns at the caster and slides across the XZ plane
 * to that target. At GlowStartTime each target gets a Glow prefab, and after the trigger's full
 * Duration each target gets DebuffRecover. Each stage has its own delay, so their order comes from
 * the timing values, not from code order.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(AgamottoCloneCombineTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;
            var easing = msg.Trigger.TriggerEasing;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var tp = target.transform.position;
                    var go = PlayPrefab(msg.From, prefab["Start"]);
                    // SetParent keeps the world position by default, so the clone still starts at
                    // the caster but follows the target's figure image during the move.
                    go.transform.SetParent(target.Character.FigureImageTransform);

                    var move = go.transform.DOMoveXZ(new Vector2(tp.x, tp.z), timing["MoveDuration"], false);
                    move.SetEase(easing["MoveEasing"]);
                }
            });

            DelayedCall(timing["GlowStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Glow"]);
                }
            });

            DelayedCall(msg.Trigger.Duration, () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["DebuffRecover"]);
                }
            });
        }
    }
}
