/*
 * Request to buy a number of copies of one card for gold, and a reply with the user's data patch
 * plus the name of the shop item bought. The argument constructor asserts only cardName, so amount
 * is not range checked here and zero or negative values pass.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_BuyCardByGold
	{
		/// <summary>
		/// ゴールドで買うカードとその枚数
		/// </summary>
		public class Arg : IJsonMessage
		{
			public CardName cardName;
			public int amount;
			public Arg(CardName cardName, int amount)
			{
				this.cardName = cardName;
				this.amount = amount;
				Assert.IsNotNull(cardName, "must not be null: cardName CardName");
			}
		}
		/// <summary>
		/// ユーザのリソースの更新データ、購入した商品の名前
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public string shopItemName;
			public Ret(DocumentPatch userPatch, string shopItemName)
			{
				this.userPatch = userPatch;
				this.shopItemName = shopItemName;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(shopItemName, "must not be null: shopItemName string");
			}
		}
	}
}
