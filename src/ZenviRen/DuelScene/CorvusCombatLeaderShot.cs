using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region CorvusCombat
    /// <summary>
    /// [LeaderAttack] 패턴
    /// 콜버스 : 리더 공격일 때만, 검이 날아가고, 타겟이 뒤로 밀리는 연출, 피격 클립 연출 발생
    /// Hit 부분 , 피격 이펙트는 DefaultCombatShot과 동일
    /// 메시지 트리거 : <see cref="CorvusCombatLeaderMessageTrigger"/>
    /// <see cref="CombatLeaderMessageTriggerExtensions.AnimateSword"/>
    /// <see cref="CombatLeaderMessageTriggerExtensions.ReturnToPosition"/>
    /// <see cref="CombatLeaderMessageTriggerExtensions.HandStrum"/>
    /// </summary>
    public class CorvusCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
    }
    /// <summary>
    /// Requires the "SwingStartTime" timing and the "Hit" prefab.
    /// </summary>
    public class CorvusCombatLeaderShot : MeleeCombatShotBase
    {
        public CorvusCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender)
        {
            // The swing message carries no target position. It is queued at the table's
            // "SwingStartTime".
            messages.Add(data.Timing["SwingStartTime"], new CorvusCombatLeaderMessage
            {
                From = Attacker.GetSlot(),
                Data = data
            });
            // The hit effect follows the melee base's OnHitStart, independent of "SwingStartTime".
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
