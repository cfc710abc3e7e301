/*
 * Queues one message that returns a card to the hand after a failed use. No time is added, so the
 * shot has zero length.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class RecoverHandWhenUseCardActionFailShot : PresentationShotBase
	{
		public RecoverHandWhenUseCardActionFailShot(PlayerNo playerNo, CardDesc card)
		{
			messages.Add(duration, new RecoverHandCardWhenUseCardActionFailMessage()
				{
					Player = playerNo,
					Card = card
				});
		}
	}
}
