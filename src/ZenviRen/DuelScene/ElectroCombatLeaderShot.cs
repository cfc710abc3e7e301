/*
 * Leader-battle skill that queues one message at the duration reached so far, naming the
 * attacker's slot and the defender's leader. It then lengthens the shot by the data's duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;


/// <summary>
/// [일렉트로]
/// </summary>
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// [일렉트로]
    /// 리더전 전투
    /// </summary>
    public class ElectroCombatLeaderShot : SkillCombatShotBase
    {
        public ElectroCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
            messages.Add(duration, new ElectroCombatLeaderMessage()
            {
                From = attacker.GetSlot(),
                Data = data,
                Leader = defender.GetLeader()
            });

            duration += data.Duration;
        }

        /// <summary>
        /// The hit timing comes from a timing entry, so it does not move when duration is
        /// lengthened.
        /// </summary>
        public override float GetHitTiming()
        {
            return Data.Timing["HitStartTime"];
        }
    }
}
