/*
 * Queues a melee presentation. A trigger message moves from the attacker's slot toward the
 * defender's target position, then the Hit prefab plays on the defender at OnHitStart.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 에이봄 전투
    /// 쇼트 - 프로젝타일 -허스트
    /// 와 같은 방식
    /// </summary>
    public class AbombCombatShot : MeleeCombatShotBase
    {
        public AbombCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            messages.Add(duration, new RhinoTriggerMessage_Remake()
            {
                From = attacker.GetSlot(),
                Timing = this.Data.Timing,
                Prefab = this.Data.Prefab,
                MoveTargetPosition = defender.GetTargetPosition()
            });
            
            // This replaces any AttackStartTime the base constructor set, and it is assigned
            // before OnHitStart is read on the next line.
            AttackStartTime = data.Timing["AttackStartTime"];
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
