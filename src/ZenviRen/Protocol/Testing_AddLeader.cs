using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddLeader
	{
		/// <summary>
		/// The leader the user gets.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string leaderName;
			public Arg(string leaderName)
			{
				this.leaderName = leaderName;
				Assert.IsNotNull(leaderName, "must not be null: leaderName string");
			}
		}

		/// <summary>
		/// The user's leaders as they are after the call.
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
