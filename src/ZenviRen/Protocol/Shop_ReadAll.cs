/*
 * Syncs the shop: an empty request returns a user data patch and the store product ids of special
 * offers. Both reply fields are asserted non-null, so no offers arrive as an empty list, not as
 * null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_ReadAll
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}
		/// <summary>
		/// ショップの同期: ユーザのリソースの更新データ、特別オファーの商品ID
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public List<string> specialOfferProductIds;
			public Ret(DocumentPatch userPatch, List<string> specialOfferProductIds)
			{
				this.userPatch = userPatch;
				this.specialOfferProductIds = specialOfferProductIds;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(specialOfferProductIds, "must not be null: specialOfferProductIds List<string>");
			}
		}
	}
}
