/*
 * Thanos and Shocker leader skills, built the same way on the skill base. Each queues a leader
 * message with the attacker slot, the data and the defender's leader at the current duration. Each
 * then plays the hit prefab at HitStartTime, which GetHitTiming also returns. Neither constructor
 * changes duration after queueing its message.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region Thanos
    /// <summary>
    /// [Thanos] 패턴
    /// <see cref="ThanosCombatLeaderMessageTrigger"/>
    /// <see cref="ThanosCombatLeaderMessageTriggerExtensions"/>
    /// </summary>
    public class ThanosCombatLeaderMessage : CombatLeaderMessageBase {}
    public class ThanosCombatLeaderShot : SkillCombatShotBase
    {
        public ThanosCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) 
            : base(data, attacker, defender)
        {
            // From, Data and Leader are members of CombatLeaderMessageBase, from which this
            // message type derives with nothing added.
            messages.Add(duration, new ThanosCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Data = data,
                Leader = defender.GetLeader()
            });
            
            // HitStartTime is an absolute time from the timing table and does not depend on
            // duration, so the hit is not tied to the message start.
            TriggerMessage.PlayPrefab(messages, Data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion

    #region Shocker
    /// <summary>
    /// [Shocker] 패턴
    /// </summary>
    public class ShockerCombatLeaderMessage : CombatLeaderMessageBase {}
    public class ShockerCombatLeaderShot : SkillCombatShotBase
    {
        public ShockerCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) 
            : base(data, attacker, defender)
        {
            // The steps are the same as for Thanos; only the message type differs.
            messages.Add(duration, new ShockerCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Data = data,
                Leader = defender.GetLeader()
            });
            
            TriggerMessage.PlayPrefab(messages, Data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
