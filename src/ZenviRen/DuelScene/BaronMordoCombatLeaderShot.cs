/*
 * Leader-battle skill that queues two messages at the same moment, the duration reached so far: a
 * combat start effect, and a trigger message aimed only at the defending leader. It then lengthens
 * the shot by the data's duration and reports ShootStartTime as its hit timing.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// [[제국]바론 몰도]
	/// 일반화방식
    /// 리더전 전투 - 디아볼로스의 저주
	/// </summary>
	public class BaronMordoCombatLeaderShot : SkillCombatShotBase
	{
        public BaronMordoCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
		{
            messages.Add(duration, new CombatStartEffect()
            {
                From = attacker.GetSlot(),
                Data = data,
            });

			messages.Add(duration, new BaronMordoTriggerMessage_Remake
			{
				Timing = data.Timing,
				Prefab = data.Prefab,
				LeaderTargets = new List<Leader> { defender.GetLeader() },
				From = attacker.GetSlot(),
                PlayDamaged = false
			} );

			// Duration is raised only after both messages were keyed to its old value; for
			// example, 1.0 plus a data duration of 2.5 gives 3.5.
			duration += data.Duration;

		}

		public override float GetHitTiming()
		{
			return Data.Timing["ShootStartTime"];
		}
	}

}
