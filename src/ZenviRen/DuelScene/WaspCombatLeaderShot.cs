/*
 * Wasp leader melee shot. It queues one leader message at the current duration, which also carries
 * the time the return starts, plus the hit prefab at OnHitStart.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region WaspCombatLeaderAttack
    /// <summary>
    /// [WaspCombatLeader] 패턴
    /// <see cref="WaspCombatLeaderMessageTrigger"/>
    /// <see cref="WaspCombatLeaderMessageTriggerExtensions"/>
    /// </summary>
    public class WaspCombatLeaderMessage : CombatLeaderMessageBase
    {
        /// <summary>
        /// This is the absolute time at which the return begins.
        /// </summary>
        public float ReturnStartTime;
    }
    public class WaspCombatLeaderShot : MeleeCombatShotBase
    {
        public WaspCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) 
            :base(data, attacker, defender)
        {
            // The return waits past the hit. For example, an OnHitStart of 0.8 and a
            // ReturnWaitDuration of 0.3 give a ReturnStartTime of 1.1.
            messages.Add(duration, new WaspCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Data = data,
                Leader = defender.GetLeader(),
                ReturnStartTime = OnHitStart + Melee.Return.ReturnWaitDuration
            });
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
