/*
 * Schedules the Black Mamba leader skill as one message and two hit prefabs, then extends the shot
 * by the data's Duration. The message carries the attacker slot, the defender's leader and the
 * defender's center point.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region blackmamba
    /// <summary>
    /// 블랙맘바_리더
    /// - 관련 함수 : <see cref="BlackMambaCombatLeaderMessageTrigger"/>
    /// </summary>
    public class BlackMambaCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }

    public class BlackMambaCombatLeaderShot : SkillCombatShotBase
    {
        public BlackMambaCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            messages.Add(duration, new BlackMambaCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Data = data,
                Leader = defender.GetLeader(),
                TargetPosition = defender.GetCenterPosition()
            });
            // Both Hit and Hit2 use the absolute HitStartTime, which GetHitTiming also returns, so
            // the two prefabs start together at the reported hit moment.
            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit"]);
            TriggerMessage.PlayPrefab(messages, data.Timing["HitStartTime"], defender, data.Prefab["Hit2"]);
            // This is extended only after the message was queued at the old duration.
            duration += data.Duration;                
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }

    #endregion
}
