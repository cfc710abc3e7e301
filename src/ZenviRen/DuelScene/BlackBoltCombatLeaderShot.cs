/*
 * Builds the Black Bolt leader skill shot. The constructor queues one leader message at the base's
 * current duration and then lengthens duration by the data's own Duration. The hit time is read
 * directly from the timing table.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region BlackBoltCombatLeader
    /// <summary>
    /// [BlackBoltCombatLeader] 패턴
    /// <see cref="BlackBoltCombatLeaderMessageTrigger"/>
    /// <see cref="BlackBoltCombatLeaderMessageTriggerExtensions"/>
    /// </summary>
    public class BlackBoltCombatLeaderMessage : CombatLeaderMessageBase {}
    public class BlackBoltCombatLeaderShot : SkillCombatShotBase
    {
        public BlackBoltCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            messages.Add(duration, new BlackBoltCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Leader = defender.GetLeader(),
                Data = data
            });
            // This runs after the Add, so the message starts at the old end time. For example, a
            // duration of 1.0 and a Duration of 2.5 put the message at 1.0 and leave duration at
            // 3.5.
            duration += data.Duration;
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
