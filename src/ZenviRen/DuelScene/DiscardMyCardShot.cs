/*
 * Discards the local player's cards in one message; the length is the fixed
 * DiscardHandCardDuration however many cards are listed.
 */
namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using ZenviRen.Data;
	using ZenviRen.Presentation;
	using EvtaRel;

	public class DiscardMyCardShot : PresentationShotBase
	{
		public DiscardMyCardShot(List<CardDesc> cardsToDiscard)
		{
			this.messages.Add(this.duration, new DiscardMyCardsMessage { CardsToDiscard = cardsToDiscard });
			this.duration += PresentationTimingConstants.DiscardHandCardDuration;
		}
	}
}
