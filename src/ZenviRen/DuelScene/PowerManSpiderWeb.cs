/*
 * Spider web leader shot on the range base. The constructor queues the hit prefab at HitStartTime.
 * The projectile override queues one web message at the time the base supplies, carrying the whole
 * attacker target instead of only its slot.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region SpiderWebCombatLeader
    /// <summary>
    /// [SpiderWebCombatLeader] 패턴
    /// <see cref="SpiderWebCombatLeaderMessageTrigger"/>
    /// </summary>
    public class SpiderWebCombatLeaderMessage : PresentationMessageBase
    {
        public CombatTargetData Attacker;
        public Vector3 TargetPosition;
        public CombatPresentationData Data;
    }
    public class SpiderWebCombatLeaderShot : RangeCombatShotBase
    {
        public SpiderWebCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            // This is built directly as a PlayPrefabCombatMessage, with no Pivot set.
            messages.Add(data.Timing["HitStartTime"], new PlayPrefabCombatMessage()
            {
                Target = defender,
                Prefab = data.Prefab["Hit"]
            });
        }
        /// <summary>
        /// The parameter named duration is the start time handed in by the base, and it is used as
        /// the message's time key.
        /// </summary>
        protected override void CreateProjectileMessage(float duration)
        {
            messages.Add(duration, new SpiderWebCombatLeaderMessage()
            {
                Attacker = Attacker,
                TargetPosition = Defender.GetCenterPosition(),
                Data = Data
            });
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
    #endregion
}
