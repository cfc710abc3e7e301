using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class LabArena_ReadRewardInfo
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The reward of the last season the user played: whether it waits, the final rank (null
		/// when unranked) and the record of that season (null when none).
		/// </summary>
		public class Ret : IJsonMessage
		{
			public bool available;
			public int? rank;
			public SeasonRecordRow record;
			public Ret(bool available, int? rank, SeasonRecordRow record)
			{
				this.available = available;
				this.rank = rank;
				this.record = record;
			}
		}
	}
}
