using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_SetChallengeScore
	{
		/// <summary>
		/// The advanced arena score of the running season.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int score;
			public Arg(int score)
			{
				this.score = score;
			}
		}

		/// <summary>
		/// The user's advanced arena record as it is after the call.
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
