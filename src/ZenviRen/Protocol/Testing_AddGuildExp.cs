using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddGuildExp
	{
		/// <summary>
		/// The exp given to the user's guild.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int exp;
			public Arg(int exp)
			{
				this.exp = exp;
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
