using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The attendance reward of one kind last taken: the sheet (reward group), the day's index in
	/// it and the day it was taken.
	/// </summary>
	public class AttendanceRewardRow
	{
		public string sheet;
		public int index;
		public EpochDate<EpochDateBorder.BorderAttendance> date;
	}
}
