/*
 * Season schedule; the constructor sets only startTime, so endTime keeps its default until
 * assigned.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// シーズンのスケジュール
	/// </summary>
	public class ScheduleRow
	{
		public Timestamp startTime;
		public Timestamp endTime;
		public ScheduleRow(Timestamp startTime)
		{
			this.startTime = startTime;
		}
	}
}
