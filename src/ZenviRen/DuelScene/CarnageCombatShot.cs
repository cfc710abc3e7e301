/*
 * Melee shot that queues a CarnageCombatMessage at the TentacleStartTime entry and the Hit prefab
 * on the defender at OnHitStart. It leaves AttackStartTime as the base constructor set it.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [카니지]
    /// 일반화 방식
    /// </summary>
    public class CarnageCombatShot : MeleeCombatShotBase
    {
        public CarnageCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            messages.Add(data.Timing["TentacleStartTime"], new CarnageCombatMessage()
            {
                From = attacker.GetSlot(),
                Data = data
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
