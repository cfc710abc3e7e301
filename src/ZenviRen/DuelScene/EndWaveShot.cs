/*
 * Ends a wave with a mission ribbon. The winner flag picks the localized clear or failed text, and
 * either way the shot lasts RibbonDefaultDuration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using static EvtaRel.Duel.Wave;

	internal class EndWaveShot : PresentationShotBase
	{
		public EndWaveShot(Number number, bool isWinner)
		{
			string waveResult;

			// Both branches add the same message type; only the localization key differs.
			if (isWinner)
			{
				waveResult = LocalizationDataRepository.TranslateText("Text/DuelScene/EndWaveShot/MissionClear");
				this.messages.Add(this.duration, new ShowMissionMessage { MissionText = waveResult });
			}
			else
			{
				waveResult = LocalizationDataRepository.TranslateText("Text/DuelScene/EndWaveShot/MissionFailed");
				this.messages.Add(this.duration, new ShowMissionMessage { MissionText = waveResult });
			}
			this.duration += PresentationTimingConstants.RibbonDefaultDuration;
		}
	}
}
