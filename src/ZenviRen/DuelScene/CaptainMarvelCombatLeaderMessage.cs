/*
 * Defines the Captain Marvel leader projectile shots and their messages on the range base. The
 * constructor queues the fire, hand and hit prefabs at fixed timing keys and adds to
 * AttackStartTime. The CreateProjectileMessage override supplies the projectile message at
 * whatever start time the base passes in. The SHIELD variant inherits all of this and only swaps
 * the projectile step for two messages, one per pivot.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    ///<summary>
    /// 공격자가 리더일 경우 캡틴마블 총알 발사
    /// 발사체 및 PrefabTriggerMessage로 동작
    ///</summary>
    public class CaptainMarvelCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }

    ///<summary>
    /// 공격자가 리더일 경우 캡틴마블 총알 발사
    ///</summary>
    public class CaptainMarvelCombatLeaderShot : RangeCombatShotBase
    {
        public CaptainMarvelCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender):
            base(data, attacker, defender)
        {
            // StartFire plays on the attacker at EffectStartTime and Hand at HandStartTime. Both
            // are absolute times from the data, not offsets from duration.
            TriggerMessage.PlayPrefab(messages, data.Timing["EffectStartTime"], attacker, data.Prefab["StartFire"]);
            TriggerMessage.PlayPrefab(messages, data.Timing["HandStartTime"], attacker, data.Prefab["Hand"]);
            
            // time에 AttackStartTime을 더해주지 않는다. PrefabPresentation으로만 Prefab을 표현할 경우 AttackStartTime 값은 0으로 넣어준다.
            AttackStartTime += data.Timing["AttackStartTime"];
            // Hit uses the same HitStartTime key that GetHitTiming returns, so the prefab and the
            // reported hit moment stay in step.
            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit"]); 
        }
        protected override void CreateProjectileMessage(float startTime)
        {
            // TargetPosition is the defender's center point, read when this hook runs.
            messages.Add(startTime, new CaptainMarvelCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Data = Data,
                TargetPosition = Defender.GetCenterPosition()
            });
        }
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    ///<summary>
    /// 공격자가 리더일 경우 캡틴마블(SHIELD) 총알 발사
    /// 발사체 및 PrefabTriggerMessage로 동작
    ///</summary>
    public class CaptainMarvelSHIELDCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
        public TriggerPrefab Pivot;
    }
    ///<summary>
    /// 공격자가 리더일 경우 캡틴마블(SHIELD) 총알 발사
    ///</summary>
    public class CaptianMarvelSHIELDCombatLeaderShot : CaptainMarvelCombatLeaderShot
    {
        /// <summary>
        /// The body is empty. The fire, hand and hit prefabs and the AttackStartTime addition all
        /// come from the parent constructor.
        /// </summary>
        public CaptianMarvelSHIELDCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender): 
            base(data, attacker, defender)
        {
        }

        protected override void CreateProjectileMessage(float startTime)
        {
            // The two messages share startTime, data and target, and differ only in Pivot:
            // RightPivot here and LeftPivot below. This queues two projectiles at the same moment.
            messages.Add(startTime, new CaptainMarvelSHIELDCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Data = Data,
                Pivot = Data.Prefab["RightPivot"],
                TargetPosition = Defender.GetCenterPosition()
            });
            messages.Add(startTime, new CaptainMarvelSHIELDCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Data = Data,
                Pivot = Data.Prefab["LeftPivot"],
                TargetPosition = Defender.GetCenterPosition()
            });
        }
    }
}
