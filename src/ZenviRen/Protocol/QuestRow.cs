using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// An event quest's progress, one count per goal, and when its reward was claimed.
	/// </summary>
	public class QuestRow
	{
		public List<int> progress;
		public Timestamp? rewardedTime;
	}
}
