using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class LabArena_ReadSeasonRecord
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The user's record of the running season; outside a season the call fails with
		/// NOT_IN_SEASON.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public SeasonRecordRow record;
			public Ret(SeasonRecordRow record)
			{
				this.record = record;
				Assert.IsNotNull(record, "must not be null: record SeasonRecordRow");
			}
		}
	}
}
