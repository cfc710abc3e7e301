/*
 * Nova leader shot that follows the Captain Marvel leader shot without the Hand prefab. It queues
 * a StartFire prefab, extends AttackStartTime from the data and plays a hit prefab at
 * HitStartTime. Its projectile reuses CaptainMarvelCombatLeaderMessage, so anything that handles
 * that message type handles this one too.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    #region Nova
    ///<summary>
    /// 공격자가 리더일 경우 캡틴마블 총알 발사
    ///</summary>
    public class NovaCombatLeaderShot : RangeCombatShotBase
    {
        public NovaCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender): 
            base(data, attacker, defender)
        {
            var timings = data.Timing;
            TriggerMessage.PlayPrefab(messages, timings["EffectStartTime"], attacker, data.Prefab["StartFire"]);
            
            // time에 AttackStartTime을 더해주지 않는다. PrefabPresentation으로만 Prefab을 표현할 경우 AttackStartTime 값은 0으로 넣어준다.
            AttackStartTime += timings["AttackStartTime"];
            TriggerMessage.PlayPrefab(messages, timings["HitStartTime"], defender, data.Prefab["Hit"]);
        }

        protected override void CreateProjectileMessage(float startTime)
        {
            // The message type and fields are identical to the Captain Marvel leader projectile's.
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
    #endregion
}
