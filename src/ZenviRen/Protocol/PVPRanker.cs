using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// One user on a PVP ranking (ranking arena, lab arena): rank, tier and score of the season,
	/// the wins and losses, and the deck last played.
	/// </summary>
	public class PVPRanker
	{
		public long userId;
		public string userName;
		public int rank;
		public string tier;
		public int score;
		public int win;
		public int lose;
		public DeckInfo deck;
	}
}
