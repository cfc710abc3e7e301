/*
 * Laser shot on the range base in which the whole beam is one message queued at time 0. The fire
 * start travels inside the message as LaserStartTime instead of being used as its schedule time.
 * The hit prefab plays at the absolute HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region LaserCombat
    /// <summary>
    /// [LaserCombat] 패턴
    /// [ChargeRange] 패턴 응용
    /// 차징 이후
    /// 대기 : 차징 연출
    /// 실행 : 레이저 hit시까지만 유지, 타겟 연출은 레이저로 진행
    /// </summary>
    public class LaserCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
        public float LaserStartTime;
    }
    public class LaserCombatShot : RangeCombatShotBase
    {
        public LaserCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            messages.Add(0f, new LaserCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetCenterPosition(),
                Data = data,
                LaserStartTime = OnFireStart,
            });
            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        /// <summary>
        /// This is left empty so the base's projectile step adds nothing; the laser message queued
        /// in the constructor already covers the shot.
        /// </summary>
        protected override void CreateProjectileMessage(float duration) { }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
