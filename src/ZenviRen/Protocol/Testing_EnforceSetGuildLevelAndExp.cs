using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_EnforceSetGuildLevelAndExp
	{
		/// <summary>
		/// The level and the exp within it the user's guild gets.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int level;
			public int exp;
			public Arg(int level, int exp)
			{
				this.level = level;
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
