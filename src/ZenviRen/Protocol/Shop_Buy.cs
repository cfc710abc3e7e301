/*
 * Request to buy one shop item, optionally as the free time bonus purchase, and a reply with the
 * user's data patch. Each constructor stores its string or patch argument and then asserts that it
 * is not null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_Buy
	{
		/// <summary>
		/// 購入する商品の名前、無料購入（タイムボーナス）か
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string shopItemName;
			public bool timeBonus;
			public Arg(string shopItemName, bool timeBonus)
			{
				this.shopItemName = shopItemName;
				this.timeBonus = timeBonus;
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
