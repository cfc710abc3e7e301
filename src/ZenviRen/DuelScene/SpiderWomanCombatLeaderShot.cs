using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [스파이더우먼]
    /// 범위조사형 리더 전투
    /// </summary>
    public class SpiderWomanCombatLeaderShot : RangeCombatShotBase
    {
        public SpiderWomanCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            Dictionary<string, float> timing = data.Timing;
            TriggerPrefab pivot = data.Prefab["Pivot"];

            // Timing is a Dictionary, so a missing EffectStartTime, ShootStartTime or HitStartTime
            // key throws KeyNotFoundException here.
            messages.Add(timing["EffectStartTime"], new PlayPrefabCombatMessage()
            {
                Target = this.Attacker,
                Prefab = data.Prefab["Start"],
                Pivot = pivot
            });

            messages.Add(timing["ShootStartTime"], new FireSingleBeamCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetCenterPosition(),
                Data = data
            });

            // Scheduled at HitStartTime, the same key GetHitTiming returns; change both together.
            messages.Add(timing["HitStartTime"], new PlayPrefabCombatMessage()
            {
                Target = this.Defender,
                Prefab = data.Prefab["Hit"]
            });
        }

        /// <summary>
        /// Left empty, so no projectile is added; the beam queued in the constructor is the only
        /// shot message.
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
