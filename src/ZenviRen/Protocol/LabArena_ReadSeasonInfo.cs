using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class LabArena_ReadSeasonInfo
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The season now (null when none has begun) and the schedule of the running one.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public PVPSeason lastSeason;
			public ScheduleRow schedule;
			public Ret(PVPSeason lastSeason, ScheduleRow schedule)
			{
				this.lastSeason = lastSeason;
				this.schedule = schedule;
			}
		}
	}
}
