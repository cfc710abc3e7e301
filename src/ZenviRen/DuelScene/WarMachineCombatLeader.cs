/*
 * Range leader shot whose constructor adds nothing of its own. Its projectile step queues one
 * message aimed at the defender's leader at the fire timing passed in.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

/// <summary>
/// [워머신]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class WarMachineCombatLeader : RangeCombatShotBase
    {
        public WarMachineCombatLeader(CombatPresentationData data, CombatTargetData attacker,
            CombatTargetData defender) : base(data, attacker, defender)
        {
        }

        protected override void CreateProjectileMessage(float fireTiming)
        {
            messages.Add(fireTiming, new WarMachineCombatMessage()
            {
                From = Attacker.GetSlot(),
                Target = Defender.GetLeader(),
				Data = Data
            });
	}
    }
}
