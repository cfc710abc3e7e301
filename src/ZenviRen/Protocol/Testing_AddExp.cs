using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_AddExp
	{
		/// <summary>
		/// The exp given to the user.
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
