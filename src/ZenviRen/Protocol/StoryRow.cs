using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The user's progress in one stage type: stage ids as the server keeps them.
	/// </summary>
	public class StoryRow
	{
		public string maxFinished;
		public string lifetimeMaxFinished;
		public string lastPlayed;
		public Timestamp? lastUpdateTime;
	}
}
