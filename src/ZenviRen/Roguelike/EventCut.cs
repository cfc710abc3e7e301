/*
 * Defines the steps a roguelike page can hold, each tagged with an event type and run through
 * Process against the RoguelikeModule. Duel cuts start a duel from their stage data. Rest and deck
 * revision cuts hand one power to the user status, and power-up cuts add their power-up. Unknown
 * cuts report the Unknown type but run the cut they wrap.
 */
using ZenviRen.DuelScene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// EventPage의 Step
	/// </summary>
	public abstract class EventCut
	{
		public RoguelikeEventType Type { get; private set; }

		protected EventCut(RoguelikeEventType type)
		{
			Type = type;
		}

		public abstract void Process(RoguelikeModule roguelikeModule);
	}

	/// <summary>
	/// 듀얼 진행
	/// </summary>
	public class DuelEventCut : EventCut
	{
		public RoguelikeStageData StageData { get; private set; }
		public bool HasReward { get; private set; }

		public DuelEventCut(RoguelikeEventType type, RoguelikeStageData stageData)
			: base(type)
		{
			StageData = stageData;
			// Rewards are on by default. SetReward can turn them off, and PowerUp_B reads this
			// flag.
			HasReward = true;
		}

		public override void Process(RoguelikeModule roguelikeModule)
		{
			DuelFactory.CreateDuel(StageData);
		}

		public void SetReward(bool hasReward)
		{
			HasReward = hasReward;
		}
	}

	/// <summary>
	/// 덱 재구성
	/// </summary>
	public class ReviseDeckEventCut : EventCut
	{
		public ReviseDeckEventCut()
			: base(RoguelikeEventType.ReviseDeck)
		{
		}

		public override void Process(RoguelikeModule roguelikeModule)
		{
			roguelikeModule.UserStatus.ProcessPowers(new IPower[] { new ReviseDeck() });
		}
	}

	/// <summary>
	/// 휴식
	/// </summary>
	public class RestEventCut : EventCut
	{
		public RestEventCut()
			: base(RoguelikeEventType.Rest)
		{ }

		public override void Process(RoguelikeModule roguelikeModule)
		{
			// AddHp raises the stored HP by 1000. When a duel module exists, it also sends the new
			// leader HP into the duel.
			roguelikeModule.UserStatus.ProcessPowers(new IPower[] { new AddHp(1000) });
		}
	}

	/// <summary>
	/// 파워 업 선택
	/// </summary>
	public class PowerUpEventCut : EventCut
	{
		public PowerUpBase PowerUp { get; private set; }

		public PowerUpEventCut(PowerUpBase powerUp)
			: base(RoguelikeEventType.PowerUp)
		{
			PowerUp = powerUp;
		}

		public override void Process(RoguelikeModule roguelikeModule)
		{
			roguelikeModule.UserStatus.AddPowerUp(PowerUp);
		}
	}

	/// <summary>
	/// 실제 이벤트 감추기
	/// </summary>
	public class UnknownEventCut : EventCut
	{
		public EventCut ActualEventCut { get; private set; }

		public UnknownEventCut(EventCut actualEventCut)
			: base(RoguelikeEventType.Unknown)
		{
			ActualEventCut = actualEventCut;
		}

		public override void Process(RoguelikeModule roguelikeModule)
		{
			ActualEventCut.Process(roguelikeModule);
		}
	}
}
