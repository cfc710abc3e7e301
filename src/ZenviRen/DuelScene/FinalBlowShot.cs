/*
 * Shows the final blow for a player, lasting AllOutAttack.FinalBlowDuration.
 */
namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;
	using UnityEngine;

	public class FinalBlowShot : PresentationShotBase
	{
		public FinalBlowShot(PlayerNo playerNo)
		{
			// The query's result is not read; the message below is added either way.
			new FinalBlowQuery { Player = playerNo }.Query(null);

			this.messages.Add(this.duration, new ShowFinalBlowMessage { Player = playerNo, IsSpeech = false });

			var finalBlowDuration = PresentationDataRepository.Data.AllOutAttack.FinalBlowDuration;

			this.duration += finalBlowDuration;
		}
	}
}
