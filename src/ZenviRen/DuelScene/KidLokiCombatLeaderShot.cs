/*
 * Builds a two-shot leader skill: start effects appear at the left and right pivots together, one
 * projectile is fired from each pivot at its own start time, and a hit effect plays on the
 * defender when each projectile lands. Both flights use the same projectile duration, so the gap
 * between hits equals the gap between shots.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;


namespace ZenviRen.DuelScene
{
    public class KidLokiCombatLeaderShot : SkillCombatShotBase
    {
        public KidLokiCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            var firstShootStartTime = Data.Timing["FirstShootStartTime"];
            var secondShootStartTime = Data.Timing["SecondShootStartTime"];
            var effectStartTime = Data.Timing["EffectStartTime"];

            var start = Data.Prefab["Start"];
            var leftPivot = Data.Prefab["LeftPivot"];
            var rightPivot = Data.Prefab["RightPivot"];

            TriggerMessage.PlayPrefabAt(messages, effectStartTime, Attacker, start, leftPivot);
            TriggerMessage.PlayPrefabAt(messages, effectStartTime, Attacker, start, rightPivot);

            messages.Add(firstShootStartTime, new FireCombatProjectileMessage()
            {
                Attacker = Attacker,
                Defender = Defender,
                ProjectileData = Data.ProjectileData,
                Pivot = leftPivot,
            });
            messages.Add(secondShootStartTime, new FireCombatProjectileMessage()
            {
                Attacker = Attacker,
                Defender = Defender,
                ProjectileData = Data.ProjectileData,
                Pivot = rightPivot,
            });

            // Each landing time is its shot time plus the flight time; with shots at 0.5 and 0.9
            // and a duration of 0.3, hits land at 0.8 and 1.2.
            var projectileDuration = Data.ProjectileData.CurrentProjectileData.Duration;
            var firstHitTime = firstShootStartTime + projectileDuration;
            var secondHitTime = secondShootStartTime + projectileDuration;

            // 캐릭터 맞음
            TriggerMessage.PlayPrefab(messages, firstHitTime, Defender, data.Prefab["Hit"]);
            TriggerMessage.PlayPrefab(messages, secondHitTime, Defender, data.Prefab["Hit"]);
        }

        /// <summary>
        /// Reports only the first landing as the hit time, for example 0.5 plus 0.3 gives 0.8.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["FirstShootStartTime"] + Data.ProjectileData.CurrentProjectileData.Duration;
        }
    }
}
