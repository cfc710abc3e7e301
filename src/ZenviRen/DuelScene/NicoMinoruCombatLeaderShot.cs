/*
 * Builds a ranged leader attack with hand and weapon start effects at EffectStartTime, a
 * projectile fired from the weapon pivot, and a hit effect at OnHitStart.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class NicoMinoruCombatLeaderShot : RangeCombatShotBase
    {
        public NicoMinoruCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            TriggerMessage.PlayPrefabAt(messages, Timing["EffectStartTime"], attacker, Prefab["HandStart"], Prefab["HandPivot"]);
            TriggerMessage.PlayPrefabAt(messages, Timing["EffectStartTime"], attacker, Prefab["WeaponStart"], Prefab["WeaponPivot"]);

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, Prefab["Hit"]);
        }

        /// <summary>
        /// Replaces the base projectile message so the shot leaves from WeaponPivot rather than the
        /// Pivot entry.
        /// </summary>
        protected override void CreateProjectileMessage(float startTime)
        {
            TriggerMessage.FireCombatProjectile(messages, startTime, Attacker, Defender, Data.ProjectileData, Prefab["WeaponPivot"]);
        }
    }
}
