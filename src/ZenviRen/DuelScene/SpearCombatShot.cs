using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region Spear
    /// <summary>
    /// [SpearCombat] 패턴, Hit 별도 트리거
    /// 기본적으로 <see cref="MeleeCombatShotBase"/>를 상속받으며, Spear가 날아가는 별도의 로직 구현
    /// Spear가 이동하는 부분은 SpearCombatMessageTrigger에서 구현
    /// </summary>
    public class SpearCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
    /// <summary>
    /// Needs "SpearStartTime" in the timings and "Hit" in the prefabs.
    /// </summary>
    public class SpearCombatShot : MeleeCombatShotBase
    {
        public SpearCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            // The spear message uses the table's "SpearStartTime" directly, independent of
            // duration.
            messages.Add(data.Timing["SpearStartTime"], new SpearCombatMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });
            // The hit uses the melee base's OnHitStart, not a timing key, so spear flight and hit
            // effect are timed separately.
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
    #endregion
}
