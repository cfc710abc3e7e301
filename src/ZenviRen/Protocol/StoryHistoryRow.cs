namespace ZenviRen.Protocol
{
	/// <summary>
	/// The stars won in one stage.
	/// </summary>
	public class StoryHistoryRow
	{
		public bool star1;
		public bool star2;
		public bool star3;
	}
}
