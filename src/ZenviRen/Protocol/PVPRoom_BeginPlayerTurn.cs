using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Tells the duel room that the player's main phase of the turn has begun. What the duel
	/// changed in the user's data comes back.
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
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
			}
		}
	}
}
