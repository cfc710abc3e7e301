namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's record in a ranking's season ("rankingName:season").
	/// </summary>
	public class SeasonRecordRow
	{
		public string rankingName;
		public string tier;
		public int tierScore;
		public bool lastWin;
	}
}
