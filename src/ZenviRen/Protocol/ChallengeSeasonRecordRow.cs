/*
 * A user's record for one challenge season: the tier, tier score and the wins, losses and
 * concessions, all set at construction.
 */
namespace ZenviRen.Protocol
{
	/// <summary>
	/// チャレンジのシーズン成績
	/// </summary>
	public class ChallengeSeasonRecordRow
	{
		public string tier;
		public int tierScore;
		public int win;
		public int lose;
		public int concede;
		public ChallengeSeasonRecordRow(string tier, int tierScore, int win, int lose, int concede)
		{
			this.tier = tier;
			this.tierScore = tierScore;
			this.win = win;
			this.lose = lose;
			this.concede = concede;
		}
	}
}
