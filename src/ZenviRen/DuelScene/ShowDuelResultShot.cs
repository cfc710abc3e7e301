/*
 * Shows the end-of-duel result, which Build derives from the stored flags. The result is first
 * passed to the opponent-waiting module. Only if that query returns false does this shot add an
 * optional final blow and then the result message.
 */
namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using ZenviRen.Protocol;
	using EvtaRel;

	public class ShowDuelResultShot : PresentationShotBase
	{
		public readonly PlayerNo PlayerNo;
		public readonly bool Win;
		public readonly bool Concede;

		public ShowDuelResultShot(PlayerNo playerNo, bool win, bool concede)
		{
			PlayerNo = playerNo;
			Win = win;
			Concede = concede;
		}

		public override float Build()
		{
			// Win takes precedence. A concede that is not a win maps to PVPResult.Concede.
			PVPResult result = Win ? PVPResult.Win : Concede ? PVPResult.Concede : PVPResult.Lose;
			
			if(!new ShowWaitOpponentMessageModule.UpdateOpponentWaitingStatus { Result = result }.Query(null))
			{
				FinalBlowQuery finalBlowQuery = new FinalBlowQuery { Player = PlayerNo };
				// The final blow is shown only on a concede that the query accepts; its Duration
				// then delays the result message.
				if(Concede && finalBlowQuery.Query(null))
				{
					this.messages.Add(this.duration, new ShowFinalBlowMessage { Player = PlayerNo, IsSpeech = false });
					this.duration += finalBlowQuery.Duration;
				}
				
				this.messages.Add(this.duration, new ShowDuelResultMessage { Result = result });
			}


			return duration;
		}
	}
}
