/*
 * Delivers a store purchase to the server: the receipt token, store product id, price, store,
 * currency and country. The reply is a patch of the user's data. Only stamToken and productId are
 * asserted non-null, so market, currencyCode and countryCode may be null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_DeliverInAppPurchaseData
	{
		/// <summary>
		/// ストアの購入データ: 購入の証明（レシート）、ストアの商品ID、価格（マイクロ単位）、ストア、通貨
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stamToken;
			public string productId;
			/// <summary>
			/// Price in millionths of the currency unit, so a price of 1.99 arrives as 1990000.
			/// </summary>
			public long realCashMicros;
			public string market;
			public int currencyType;
			public string currencyCode;
			public string countryCode;
			public Arg(string stamToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode)
			{
				this.stamToken = stamToken;
				this.productId = productId;
				this.realCashMicros = realCashMicros;
				this.market = market;
				this.currencyType = currencyType;
				this.currencyCode = currencyCode;
				this.countryCode = countryCode;
				Assert.IsNotNull(stamToken, "must not be null: stamToken string");
				Assert.IsNotNull(productId, "must not be null: productId string");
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
