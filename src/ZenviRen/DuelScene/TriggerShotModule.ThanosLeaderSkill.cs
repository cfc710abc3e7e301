/*
 * Runs a timed leader skill: Start plays on the leader at EffectStartTime, Attack plays on every
 * target at AttackStartTime, and hit feedback for each target follows at ShakeStartTime.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(ThanosLeaderSkillTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () => { PlayPrefab(msg.Leader, prefab["Start"]); });
            DelayedCall(timing["AttackStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Attack"]);
                }
            });

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    // The damage uses the trigger's HitData with no hit prefab, separate from the
                    // Attack prefab played earlier.
                    PlayDamaged(target.Character, msg.Trigger.HitData, null);
                }
            });
        }
    }
}
