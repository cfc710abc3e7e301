using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_ClearShopPurchaseRecord
	{
		/// <summary>
		/// The shop item whose purchases are forgotten.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string shopItemName;
			public Arg(string shopItemName)
			{
				this.shopItemName = shopItemName;
				Assert.IsNotNull(shopItemName, "must not be null: shopItemName string");
			}
		}

		/// <summary>
		/// The user's shop items as they are after the call.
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
