using System;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region HULK
    /// <summary>
    /// Hulk
    /// [DefaultMelee] pattern 으로 구현 가능하지만 추가 기능 필요
    /// 기본적으로 <see cref="MeleeCombatShotBase"/>를 상속받으며, 스피드라인, 잔상 등 다수의 Prefab 실행
    /// 이동패턴을 구현하기 위해 <see cref="HulkCombatMessageTrigger"/>에서 단계적인 Prefab 호출 및 이동을 처리
    /// </summary>
    public class SmashCombatShot : MeleeCombatShotBase
    {
        /// <summary>
        /// Requires the "SpeedlineStartTime" and "SwingStartTime" timings. Hit effects come from
        /// any prefab key containing "Hit".
        /// </summary>
        public SmashCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // The speedline and swing messages both carry the defender's target position.
            messages.Add(data.Timing["SpeedlineStartTime"], new HulkCombatSpeedlineMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });
            messages.Add(data.Timing["SwingStartTime"], new HulkCombatOnHitMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });
            
            // Plays every prefab whose key contains "Hit" (for example "Hit" and "Hit2") at
            // OnHitStart. If no key matches, no hit effect is queued.
            foreach(var hit in data.Prefab.Keys)
                if(hit.Contains("Hit"))
                    TriggerMessage.PlayPrefab(messages, OnHitStart, Defender, data.Prefab[hit]);
        }
    }
    
    /// <summary>
    ///  <see cref="DefaultMeleeCombat"/>기반 skill, 스피드라인 실행하여 피격 연출까지 구현
    /// </summary>
    public class DefaultSpeedLineCombatShot : DefaultMeleeCombat
    {
        /// <summary>
        /// Adds only a speedline to DefaultMeleeCombat. Hit scheduling stays with the base.
        /// </summary>
        public DefaultSpeedLineCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            messages.Add(data.Timing["SpeedlineStartTime"], new HulkCombatSpeedlineMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });
        }
    }
    #endregion
}
