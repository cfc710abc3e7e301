using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// When the final reward of an event quest group was claimed.
	/// </summary>
	public class QuestEventRow
	{
		public Timestamp? rewardedTime;
	}
}
