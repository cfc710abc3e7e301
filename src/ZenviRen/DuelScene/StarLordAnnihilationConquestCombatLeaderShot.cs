/*
 * Builds a skill leader attack that queues one message with the attacker slot, the defender and
 * the presentation data, and reports HitStartTime as its hit time.
 */
using UnityEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;


namespace ZenviRen.DuelScene
{
    public class StarLordAnnihilationConquestCombatLeader : PresentationMessageBase
    {
        public Slot From;
        public CombatTargetData Target;
        public CombatPresentationData Data;
    }

    public class StarLordAnnihilationConquestCombatLeaderShot : SkillCombatShotBase
    {
        public StarLordAnnihilationConquestCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            // Queued at the shot's duration at construction; this class queues no hit effect of
            // its own.
            messages.Add(duration, new StarLordAnnihilationConquestCombatLeader()
            {
                From = Attacker.GetSlot(),
                Target = Defender,
                Data = Data,
            });
        }

        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
