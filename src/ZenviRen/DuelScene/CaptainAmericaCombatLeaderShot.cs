/*
 * Leader-battle slash skill that queues one message at ShieldStartTime carrying the attacker's
 * slot, the defending leader and the data. It then lengthens the shot by the data's duration and
 * reports HitStartTime as its hit timing.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 캡틴아메리카 리더전 스킬
	/// 일반화 방식의 슬래시 스킬
	/// </summary>
	public class CaptainAmericaCombatLeaderShot : SkillCombatShotBase
	{
        public CaptainAmericaCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
		{
			messages.Add(data.Timing["ShieldStartTime"], new CaptainAmericaCombatLeaderMessage()
			{
                From = attacker.GetSlot(),
                TargetLeader = defender.GetLeader(),
                Data = data,
			});

			duration += data.Duration;
		}

		public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
	}

	/// <summary>
	/// A plain field holder, and the shot fills every one of its fields when it queues it.
	/// </summary>
	public class CaptainAmericaCombatLeaderMessage : PresentationMessageBase
	{
		public Slot From;
		public Leader TargetLeader;
		public CombatPresentationData Data;
	}

}
