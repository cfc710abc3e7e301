/*
 * Leader skill that fires one projectile. Every prefab whose key contains Start plays on the
 * attacker at EffectStartTime, and the projectile fires at FireStartTime. The Hit prefab lands
 * once the projectile's duration has run.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SkillProjectileCombatLeaderShot : SkillCombatShotBase
    {
        public SkillProjectileCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // Pivot is optional, and null is passed along when the key is missing.
            TriggerPrefab pivot = data.Prefab.ContainsKey("Pivot") ? data.Prefab["Pivot"] : null;

            foreach (string key in data.Prefab.Keys)
            {
                // string.Contains is ordinal and case-sensitive, so keys such as Start or
                // ReadyStart match but start does not.
                if (key.Contains("Start"))
                {
                    TriggerMessage.PlayPrefabAt(messages, data.Timing["EffectStartTime"], Attacker, data.Prefab[key], pivot);
                }
            }

            messages.Add(data.Timing["FireStartTime"], new FireCombatProjectileMessage()
            {
                Attacker = attacker,
                Pivot = pivot,
                Defender = Defender,
                ProjectileData = this.Data.ProjectileData,
            });

            // 투사체 맞으면 이팩트 처리
            float timingHit = Data.Timing["FireStartTime"] + Data.ProjectileData.CurrentProjectileData.Duration;
            TriggerMessage.PlayPrefab(messages, timingHit, defender, data.Prefab["Hit"]);
        }

        public override float GetHitTiming()
        {
            // For example, FireStartTime 0.5 plus a projectile duration of 0.7 gives 1.2, the same
            // time the Hit prefab is queued.
            return Data.Timing["FireStartTime"] + Data.ProjectileData.CurrentProjectileData.Duration;
        }
    }
}
