/*
 * Deathlok leader shot in which the range base does all the scheduling. The only custom step is
 * the override that queues one leader message, aimed at the defender's leader, at the fire timing
 * the base supplies.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Jump / ShurikenCombat
    /// [Deathlok] 코드, Hit 별도 트리거
    /// <see cref="ThrowMulptepleKnifeCombatMessage"/>
    /// </summary>
    public class DeathlokCombatLeaderMessage : CombatLeaderMessageBase {}
    /// <summary>
    /// There is no GetHitTiming override, so the hit timing comes from the range base.
    /// </summary>
    public class DeathlokCombatLeaderShot : RangeCombatShotBase
    {
        public DeathlokCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) :
            base(data, attacker, defender) {}

        protected override void CreateProjectileMessage(float fireTiming)
        {
            messages.Add(fireTiming, new DeathlokCombatLeaderMessage()
            {
                From = Attacker.GetSlot(),
                Leader = Defender.GetLeader(),
                Data = Data
            });
        }
    }
}
