/*
 * Range leader skill built from timed pieces: the Start prefab plays on the attacker at its Pivot
 * at EffectStartTime. At ShootStartTime a beam fires toward the defender's center together with
 * the OnShoot prefab, and the Hit prefab plays on the defender at HitStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [나이트메어]
    /// 범위조사형 리더 전투
    /// </summary>
    public class NightmareCombatLeaderShot : RangeCombatShotBase
    {
        public NightmareCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // The timing table is a Dictionary, so each of the three keys read below must exist or
            // the indexer throws KeyNotFoundException.
            Dictionary<string, float> timing = data.Timing;

            messages.Add(timing["EffectStartTime"], new PlayPrefabCombatMessage()
            {
                Target = this.Attacker,
                Prefab = data.Prefab["Start"],
                Pivot = data.Prefab["Pivot"],
            });

            messages.Add(timing["ShootStartTime"], new FireSingleBeamCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetCenterPosition(),
                Data = data
            });

            messages.Add(timing["ShootStartTime"], new PlayPrefabCombatMessage()
            {
                Target = this.Attacker,
                Prefab = data.Prefab["OnShoot"],
            });

            messages.Add(timing["HitStartTime"], new PlayPrefabCombatMessage()
            {
                Target = this.Defender,
                Prefab = data.Prefab["Hit"]
            });
        }

        /// <summary>
        /// This override is empty, so a call from the base queues no projectile message, and the
        /// beam message is this shot's only projectile.
        /// </summary>
        protected override void CreateProjectileMessage(float startTime)
        {
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
