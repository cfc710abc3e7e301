/*
 * Restocks the selection of one shop, named by shopName, and returns a patch of the user's data.
 * Both constructors store their argument before asserting it is not null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_Refresh
	{
		/// <summary>
		/// 品揃えを更新するショップの名前
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string shopName;
			public Arg(string shopName)
			{
				this.shopName = shopName;
				Assert.IsNotNull(shopName, "must not be null: shopName string");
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
