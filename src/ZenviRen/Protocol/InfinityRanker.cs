using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// One user on the infinity ranking: rank, the furthest stage (floor, a stage id), the turns
	/// it took and the deck used.
	/// </summary>
	public class InfinityRanker
	{
		public long userId;
		public string userName;
		public int rank;
		public int floor;
		public int totalTurn;
		public DeckInfo deck;
	}
}
