using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region ThunderBallCombat
    /// <summary>
    /// [ThunderBallCombat] 패턴
    /// [DefaultMelee] 패턴 응용
    /// - 뒤로 빠지는 과장된 연출 중 충돌 패킷이 들어왔을 시 서버 응답 대기
    /// (서버 응답 받기 위해 대기하는 과정<see cref="CombatShotBase.AnalyzeTimings"/>에서 구현)
    /// 공격 연출 시 서버 응답이 오지 못했을 경우 PerformMeleeCombatMessageTrigger 불문하고 서버 응답 대기.
    /// (서버 응답 대기하는 과정<see cref="CombatShotBase.AnalyzeTimings"/>에서 구현)
    /// </summary>
    public class ThunderBallCombatMessage : PresentationMessageBase
    {
        public Slot From;
        /// <summary>
        /// The whole defender data is carried rather than a position, so the handler can query the
        /// defender while it runs.
        /// </summary>
        public CombatTargetData Defender;
        public CombatPresentationData Data;
    }
    public class ThunderBallCombatShot : MeleeCombatShotBase
    {
        public ThunderBallCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // Queued at duration, after whatever the melee base already scheduled.
            messages.Add(duration, new ThunderBallCombatMessage()
            {
                From = attacker.GetSlot(),
                Defender = defender,
                Data = data
            });
            // The hit effect uses OnHitStart and needs the "Hit" prefab.
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
