/*
 * Quake leader skill. One message with the attacker slot, the defender's leader and the data is
 * queued at the base's current duration. Duration then grows by the data's own length, and the hit
 * time is the absolute HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Quake 리더 캐릭터
    /// <see cref="QuakeCombatLeaderMessageMessageTrigger"/>
    /// <see cref="QuakeCombatLeaderMessageMessageTriggerExtensions"/>
    /// </summary>
    #region QuakeCombatLeader
    public class QuakeCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public CombatPresentationData Data;
    }
    public class QuakeCombatLeaderShot : SkillCombatShotBase
    {
        public QuakeCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            messages.Add(duration, new QuakeCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Leader = defender.GetLeader(),
                Data = data
            });
            // For example, a base duration of 0.5 and a Duration of 2.0 put the message at 0.5 and
            // leave duration at 2.5.
            duration += data.Duration;
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
