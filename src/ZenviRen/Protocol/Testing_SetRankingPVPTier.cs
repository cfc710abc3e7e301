using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_SetRankingPVPTier
	{
		/// <summary>
		/// The ranked PVP tier and the trophies within it the user gets.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string tier;
			public int tierScore;
			public Arg(string tier, int tierScore)
			{
				this.tier = tier;
				this.tierScore = tierScore;
				Assert.IsNotNull(tier, "must not be null: tier string");
			}
		}

		/// <summary>
		/// The user's ranked PVP record as it is after the call.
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
