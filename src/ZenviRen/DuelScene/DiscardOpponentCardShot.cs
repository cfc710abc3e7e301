/*
 * Sends the opponent's listed cards back to the library in one message.
 */
namespace ZenviRen.DuelScene
{
	using System.Collections.Generic;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;

	public class DiscardOpponentCardShot : PresentationShotBase
	{
		public DiscardOpponentCardShot(List<CardDesc> cardToDiscards)
		{
			this.messages.Add(this.duration, new DiscardOpponentCardMessage
			{
				CardsToDiscard = cardToDiscards,
				MoveToLibrary = true,
			});
			// Length scales with the count: three cards take three AddOpponentHandCardDuration
			// steps.
			this.duration += PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration * cardToDiscards.Count;
		}
	}
}
