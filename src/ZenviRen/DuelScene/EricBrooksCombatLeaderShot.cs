/*
 * Leader-battle skill that queues one absorb message, targeting the defender's leader, at the
 * duration reached so far. This constructor leaves duration unchanged, and the shot reports
 * AbsorbStartTime as its hit timing.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// [닥터둠]
	/// 리더 전투 - "에릭 브룩스"의 흡수의 축복을 사용
	/// </summary>
	public class EricBrooksCombatLeaderShot : SkillCombatShotBase
	{
        public EricBrooksCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
           : base(data, attacker, defender)
		{
			messages.Add(duration, new EricBrooksCombatLeaderMessage()
			{
				From = attacker.GetSlot(),
				TargetLeader = defender.GetLeader(),
                Data = data,
			});
		}

		public override float GetHitTiming()
		{
			return Data.Timing["AbsorbStartTime"];
		}
	}
}
