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

	public class SetMainPhaseShot : SetPhaseShot
	{
		public SetMainPhaseShot(PlayerNo playerNo, float delay) : base(playerNo, Phase.MainPhase, delay)
		{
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
