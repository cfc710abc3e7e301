using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_EnforceSetLevelAndExp
	{
		/// <summary>
		/// The level and the exp within it the user gets, whatever they were.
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
		/// The user's level and exp as they are after the call.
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
