/*
 * Asks the guild for a card. Arg names the card, and Ret returns both the DocumentPatch for the
 * caller's data and a GuildChatEntry for the request. On a RequestCard entry, count, maxCount,
 * expire and supporters track the giving.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class GuildChat_RequestCard
	{
		/// <summary>
		/// 要請するカード名
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string cardName;
			public Arg(string cardName)
			{
				this.cardName = cardName;
				Assert.IsNotNull(cardName, "must not be null: cardName string");
			}
		}

		/// <summary>
		/// カードを要請する: ユーザのリソースの更新データ、要請のチャット
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public GuildChatEntry chat;
			public Ret(DocumentPatch userPatch, GuildChatEntry chat)
			{
				this.userPatch = userPatch;
				this.chat = chat;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(chat, "must not be null: chat GuildChatEntry");
			}
		}
	}
}
