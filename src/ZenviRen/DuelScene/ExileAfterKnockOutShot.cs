/*
 * Shows a knocked-out card being exiled: after ExileAfterRemoveDelay, one message carries all four
 * phase durations for the view to play.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;

	public class ExlieAfterKnockOutMessage : PresentationMessageBase
	{
		public CardDesc CardDesc;
		public float CardAppearDuration;
		public float CardHoldDuration;
		public float CardCrackDuration;
		public float CardFadeOutDuration;
	}

	internal class ExileAfterKnockOutShot : PresentationShotBase
	{
		public ExileAfterKnockOutShot(CardDesc cardDesc)
		{
			var common = PresentationDataRepository.Data.Common;

			var appearDuration = common.ExileCardAppearDuration;
			var holdDuration = common.ExileCardHoldDuration;
			var crackDuration = common.ExileCardCrackDuration;
			var fadeOutDuration = common.ExileCardFadeOutDuration;

			this.duration += common.ExileAfterRemoveDelay;

			this.messages.Add(this.duration, new ExlieAfterKnockOutMessage
			{
				CardDesc = cardDesc,
				CardAppearDuration = appearDuration,
				CardHoldDuration = holdDuration,
				CardCrackDuration = crackDuration,
				CardFadeOutDuration = fadeOutDuration,
			});
			
			// Fade-out is not added, so the next shot starts as the fade begins. With delay 0.2,
			// appear 0.3, hold 0.5 and crack 0.4, the shot lasts 1.4.
			this.duration += appearDuration + holdDuration + crackDuration;
		}
	}
}
