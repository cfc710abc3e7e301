/*
 * Melee shot that queues a start shake at EffectStartTime and a speedline toward the defender at
 * SpeedlineStartTime. At OnHitStart it queues both an on-hit message and the Hit prefab on the
 * defender.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [헐크]
    /// 일반화 방식
    /// </summary>
    public class HulkCombatShot : MeleeCombatShotBase
    {
        public HulkCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            TimelineList<PresentationMessageBase> timeline = messages;
            timeline.Add(data.Timing["EffectStartTime"], new HulkCombatStartShakeMessage()
            {
                From = attacker.GetSlot(),
                Data = data
            });

            timeline.Add(data.Timing["SpeedlineStartTime"], new HulkCombatSpeedlineMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });

            // This overwrites the base's AttackStartTime before OnHitStart is read, so both reads
            // of OnHitStart below come after it and see the same value.
            AttackStartTime = data.Timing["AttackStartTime"];
            timeline.Add(OnHitStart, new HulkCombatOnHitMessage()
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data
            });

            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
