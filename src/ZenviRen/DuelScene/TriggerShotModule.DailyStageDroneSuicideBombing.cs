/*
 * Plays a fixed bomb effect at the caster after EffectStartTime, detaches it into Root, and at
 * HitTiming runs damaged feedback on every leader target.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(DailyStageDroneSuicideBombingTriggerMessage msg)
        {
            var timing = msg.Trigger.TriggerTiming;
            var prefabs = msg.Trigger.TriggerPrefab;

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var cbs = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_HydraBomb", msg.From.transform, true, null, null,
                    false);
                cbs.transform.localScale = Vector3.one;
                // SetParent keeps the world pose by default, so the bomb stays where it spawned
                // but no longer follows the caster; the scale is reset first, while it is still
                // under the caster.
                cbs.transform.SetParent(Root);
            });

            DelayedCall(timing["HitTiming"], () =>
            {
                foreach (var leader in msg.LeaderTargets)
                {
                    leader.PlayDamaged(string.Empty, false, false);
                }
            });
        }
    }
}
