using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Shows the phase that a side's turn enters, after the phase's delay: the duel scene and the
	/// AI modules act on the SetPhaseMessage.
	/// </summary>
	public class SetPhaseShot : PresentationShotBase
	{
		public SetPhaseShot(PlayerNo playerNo, Phase phase, float delay)
		{
			this.duration += delay;
			this.messages.Add(this.duration, new SetPhaseMessage { Player = playerNo, PhaseToSet = phase });
		}
	}

	/// <summary>
	/// Once the main phase shows, the duel scene looks again at the side's end-turn button and
	/// hand, as it does after each action of that phase.
	/// </summary>
	public class SetMainPhaseShot : SetPhaseShot
	{
		public SetMainPhaseShot(PlayerNo playerNo, float delay) : base(playerNo, Phase.MainPhase, delay)
		{
			this.messages.Add(this.duration, new DuelSceneMainModule.UpdateAfterUseCardMessage { PlayerNo = playerNo });
		}
	}

	/// <summary>
	/// isMy: whether the side that draws is the local player's.
	/// </summary>
	public class SetDrawPhaseShot : SetPhaseShot
	{
		public SetDrawPhaseShot(PlayerNo playerNo, bool isMy) : base(playerNo, Phase.DrawPhase, 0f)
		{
		}
	}

	/// <summary>
	/// The phase is shown at once; the shot lasts as long as the turn's radar presentation.
	/// </summary>
	public class SetEveryTurnTrigerPhaseShot : PresentationShotBase
	{
		public SetEveryTurnTrigerPhaseShot(PlayerNo playerNo, float duration)
		{
			this.messages.Add(this.duration, new SetPhaseMessage { Player = playerNo, PhaseToSet = Phase.EveryTurnTriggerPhase });
			this.duration += duration;
		}
	}
}
