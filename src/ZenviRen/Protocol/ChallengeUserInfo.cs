/*
 * One entry in the challenge ranking: the user's rank, tier, name, level, win count, score and
 * deck, all set in one constructor with no null checks.
 */
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// チャレンジのランキングに載るユーザ情報
	/// </summary>
	public class ChallengeUserInfo
	{
		public int rank;
		public string tier;
		public string userName;
		public int userLevel;
		public int win;
		public int score;
		public DeckInfo deck;
		public ChallengeUserInfo(int rank, string tier, string userName, int userLevel, int win, int score, DeckInfo deck)
		{
			this.rank = rank;
			this.tier = tier;
			this.userName = userName;
			this.userLevel = userLevel;
			this.win = win;
			this.score = score;
			this.deck = deck;
		}
	}
}
