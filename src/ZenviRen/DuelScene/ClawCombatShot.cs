/*
 * Extends the default melee combat with one claw message, queued a fixed HitDelay after
 * OnHitStart.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ClawCombatShot : DefaultMeleeCombat
    {
        public ClawCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            // For example, OnHitStart 0.8 and HitDelay 0.2 queue the claw message at 1.0.
            float clawTiming = OnHitStart + data.Timing["HitDelay"];

            messages.Add(clawTiming, new ClawCombatMessage()
            {
                Data = data,
                From = attacker.GetSlot(),
                Defender = defender
            });
        }
    }
}
