using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_ForceDummyUserJoinGuild
	{
		/// <summary>
		/// The number of made-up users that join the user's guild.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int count;
			public Arg(int count)
			{
				this.count = count;
			}
		}

		/// <summary>
		/// The user's updated data (the guild is read again).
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
