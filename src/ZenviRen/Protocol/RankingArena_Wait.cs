using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class RankingArena_Wait
	{
		/// <summary>
		/// The deck slot the user queues with.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int deckIndex;
			public Arg(int deckIndex)
			{
				this.deckIndex = deckIndex;
			}
		}

		public class Ret : IJsonMessage
		{
			public Ret()
			{
			}
		}
	}
}
