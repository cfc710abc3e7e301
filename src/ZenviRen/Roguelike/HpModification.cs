using EvtaRel.Duel.Action;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 사용자 Hp 변경 계약
	/// </summary>
	public abstract class HpModification : IPower
	{
		abstract public void Process(RoguelikeModule duelModuel);
	}

	/// <summary>
	/// 사용자 리더 Hp 증가
	/// </summary>
	public class AddHp : HpModification
	{
		private int deltaHp;

		public AddHp(int deltaHp_)
		{
			deltaHp = deltaHp_;
		}

		public override void Process(RoguelikeModule roguelikeModule)
		{
			var userStatus = roguelikeModule.UserStatus;
			// The raw sum is passed; any limit at MaxHp is left to SetHp.
			userStatus.SetHp(userStatus.Hp + deltaHp);

			var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();

			// Outside a duel only the roguelike status changes; inside one, the duel's leader HP
			// is also set to the new value.
			if (duelModule != null)
				duelModule.AddDuelAction(new SetLeaderHpScript(duelModule.Duel.MyPlayerNo, userStatus.Hp, 0));

		}
	}

	/// <summary>
	/// 사용자 최대 리더 Hp 회복
	/// </summary>
	public class MaximumRecovery : HpModification
	{
		public override void Process(RoguelikeModule roguelikeModule)
		{
			var userStatus = roguelikeModule.UserStatus;
			// Unlike AddHp, no duel action is queued, so a running duel does not show the change
			// through this call.
			userStatus.SetHp(userStatus.MaxHp);
		}
	}
}
