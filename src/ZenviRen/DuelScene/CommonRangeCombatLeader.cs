/*
 * Builds a ranged leader attack whose optional start effect, start delay, projectile muzzle flash
 * and hit effect are driven by keys in the presentation data.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;


namespace ZenviRen.DuelScene
{
    public class CommonRangeCombatLeader : RangeCombatShotBase
    {
        public CommonRangeCombatLeader(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            var prefabs = data.Prefab;
            var timing = data.Timing;

            var pivot = prefabs.GetOrDefault("StartPivot", null);
            // The start effect is skipped when the data has no Start prefab; a missing StartPivot
            // leaves the pivot null.
            if (prefabs.ContainsKey("Start"))
            {
                var startTime = timing["EffectStartTime"];
                var start = prefabs["Start"];
                TriggerMessage.PlayPrefabAt(messages, startTime, attacker, start, pivot);
            }

            // A missing AttackStartTime entry means no delay.
            AttackStartTime = timing.GetOrDefault("AttackStartTime", 0f);
            
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }

        protected override void CreateProjectileMessage(float duration)
        {
            base.CreateProjectileMessage(duration);

            if (Data.Prefab.ContainsKey("Muzzle"))
            {
                // The muzzle flash shares the projectile's start time and is placed at the Pivot
                // prefab.
                TriggerMessage.PlayPrefabAt(messages, duration, Attacker, Data.Prefab["Muzzle"], Data.Prefab["Pivot"]);
            }
        }
    }
}
