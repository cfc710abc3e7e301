/*
 * Asks whether one shop item, named by a non-null string, can be bought. The reply has no flag of
 * its own and carries only a non-null patch of the user's data.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_CheckBuyable
	{
		/// <summary>
		/// 購入できるか確かめる商品の名前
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
