/*
 * Gives a card towards another member's card request. Arg points at the request, and Ret returns
 * the caller's DocumentPatch together with the updated RequestCard chat entry. Both Ret fields are
 * asserted non-null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class GuildChat_SupportCard
	{
		/// <summary>
		/// 要請したユーザID、要請のチャット番号、カード名
		/// </summary>
		public class Arg : IJsonMessage
		{
			/// <summary>
			/// userId and chatIndex together pick the request's entry, matching the userId and
			/// chatIndex fields of a GuildChatEntry. Only cardName is asserted, since the two longs
			/// cannot be null.
			/// </summary>
			public long userId;
			public long chatIndex;
			public string cardName;
			public Arg(long userId, long chatIndex, string cardName)
			{
				this.userId = userId;
				this.chatIndex = chatIndex;
				this.cardName = cardName;
				Assert.IsNotNull(cardName, "must not be null: cardName string");
			}
		}

		/// <summary>
		/// カードを支援する: ユーザのリソースの更新データ、更新した要請のチャット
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
