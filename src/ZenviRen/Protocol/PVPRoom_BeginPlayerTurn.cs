using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Tells the duel room that the player's main phase of the turn has begun.
	/// </summary>
	public class PVPRoom_BeginPlayerTurn
	{
		public class Arg : IJsonMessage
		{
			public int turn;
			public Arg(int turn)
			{
				this.turn = turn;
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
