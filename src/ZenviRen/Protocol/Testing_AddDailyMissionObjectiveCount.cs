using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddDailyMissionObjectiveCount
	{
		/// <summary>
		/// Today's mission and the count added to its progress.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string missionName;
			public int count;
			public Arg(string missionName, int count)
			{
				this.missionName = missionName;
				this.count = count;
				Assert.IsNotNull(missionName, "must not be null: missionName string");
			}
		}

		/// <summary>
		/// The user's daily missions as they are after the call.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
