namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's level and the exp gathered towards the next one.
	/// </summary>
	public class LevelAndExpRow
	{
		public int level;
		public int exp;
	}
}
