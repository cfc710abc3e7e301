using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// シーズンのスケジュール
	/// </summary>
	public class ScheduleRow
	{
		public Timestamp startTime;
		public ScheduleRow(Timestamp startTime)
		{
			this.startTime = startTime;
		}
	}
}
