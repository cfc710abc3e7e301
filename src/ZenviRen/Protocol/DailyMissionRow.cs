using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Today's progress in one daily mission; rewardedTime is set once its reward is taken.
	/// </summary>
	public class DailyMissionRow
	{
		public string missionName;
		public int progress;
		public Timestamp? rewardedTime;
	}
}
