/*
 * Runs a timed leader skill: Start plays on the leader at EffectStartTime, then at
 * ThunderStartTime each target gets the Thunder prefab and hit feedback together.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(ThorLeaderSkillTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                PlayPrefab(msg.Leader, prefab["Start"]);
            });

            DelayedCall(timing["ThunderStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    PlayPrefab(target, prefab["Thunder"]);
                    // The hit is played in the same callback as Thunder, so the two always start
                    // together.
                    PlayDamaged(target.Character, msg.Trigger.HitData);
                }
            });
        }
    }
}
