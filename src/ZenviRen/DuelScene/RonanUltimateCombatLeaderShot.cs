/*
 * Builds a ranged leader attack with a start effect at the Pivot prefab and a projectile fired
 * from the same pivot.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class RonanUltimateCombatLeaderShot : RangeCombatShotBase
    {
        public RonanUltimateCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            TriggerMessage.PlayPrefabAt(messages, Timing["EffectStartTime"], attacker, Prefab["Start"], Prefab["Pivot"]);
        }

        /// <summary>
        /// The hit effect is queued here, so it exists only when the projectile message is created.
        /// </summary>
        protected override void CreateProjectileMessage(float startTime)
        {
            TriggerMessage.FireCombatProjectile(messages, startTime, Attacker, Defender, Data.ProjectileData, Prefab["Pivot"]);

            TriggerMessage.PlayPrefab(messages, OnHitStart, Defender, Prefab["Hit"]);
        }
    }
}
