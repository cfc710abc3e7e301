/*
 * Leader-battle summon skill that queues one message naming the defender at the duration reached
 * so far. It then lengthens the shot by the data's duration and reports HitEffectStartTime as its
 * hit timing.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// [둠스데이]
	/// 리더전 전투 - 마계 여왕 소환하고 스킬
	/// </summary>
	public class ThorCombatLeaderShot : SkillCombatShotBase
	{
        public ThorCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
		{
			messages.Add(duration, new ThorCombatLeaderMessage()
			{
                Defender = defender,
                Data = data,
				From = attacker.GetSlot()
			});

			duration += data.Duration;
		}

		public override float GetHitTiming()
		{
			return Data.Timing["HitEffectStartTime"];
		}
	}
}
