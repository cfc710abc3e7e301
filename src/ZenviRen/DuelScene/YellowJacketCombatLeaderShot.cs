/*
 * Two-shot projectile leader skill. The projectile step fires from the left pivot at the fire
 * timing, then from the right pivot SecondShootDelay later, and each shot plays the Start prefab
 * and sends a projectile message. The constructor queues two Hit prefabs with the same spacing,
 * starting at OnHitStart, and IronManLadCombatLeaderShot adds two ready prefabs on top.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 일반화 방식인 2연 투사체 Hurst이다.
    /// (단, HurstProjectile은 상수화 해둔 것이라 직접 수치를 넣어줌)
    /// </summary>
    public class YellowJacketCombatLeaderShot : RangeCombatShotBase
    {
        public YellowJacketCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            float firstTiming = OnHitStart;
            // For example, OnHitStart 1.6 and SecondShootDelay 0.25 put the hits at 1.6 and 1.85.
            float secondTiming = OnHitStart + this.Data.Timing["SecondShootDelay"]; // 발사간격 + 딜레이

            TriggerMessage.PlayPrefab(messages, firstTiming, Defender, data.Prefab["Hit"]);
            TriggerMessage.PlayPrefab(messages, secondTiming, Defender, data.Prefab["Hit"]);
        }

        protected override void CreateProjectileMessage(float fireTiming)
        {
            // The same delay as the second hit keeps the shots and the hits on one spacing; for
            // example, fireTiming 1.0 gives a second fire at 1.25.
            float secondFire = fireTiming + this.Data.Timing["SecondShootDelay"];

            TriggerPrefab start = this.Data.Prefab["Start"];
            // LeftPivot serves the first shot and RightPivot the second, for both the Start prefab
            // and the projectile message.
            TriggerPrefab firePivot1 = this.Data.Prefab["LeftPivot"];
            TriggerPrefab firePivot2 = this.Data.Prefab["RightPivot"];

            TriggerMessage.PlayPrefabAt(messages, fireTiming, Attacker, start, firePivot1);
            TriggerMessage.PlayPrefabAt(messages, secondFire, Attacker, start, firePivot2);

            messages.Add(fireTiming, new FireCombatProjectileMessage()
            {
                Attacker = this.Attacker,
                Defender = this.Defender,
                ProjectileData = this.Data.ProjectileData,
                Pivot = firePivot1
            });

            messages.Add(secondFire, new FireCombatProjectileMessage()
            {
                Attacker = this.Attacker,
                Defender = this.Defender,
                ProjectileData = this.Data.ProjectileData,
                Pivot = firePivot2
            });
        }
    }

    /// <summary>
    /// 아이언맨 주니어
    /// </summary>
    public class IronManLadCombatLeaderShot : YellowJacketCombatLeaderShot
    {
        public IronManLadCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // Both ready prefabs are queued at the duration reached so far, after the base
            // constructor has run: Ready at the left pivot and ReadyRight at the right pivot.
            TriggerMessage.PlayPrefabAt(messages, duration, attacker, data.Prefab["Ready"], data.Prefab["LeftPivot"]);
            TriggerMessage.PlayPrefabAt(messages, duration, attacker, data.Prefab["ReadyRight"], data.Prefab["RightPivot"]);
        }
    }
}
