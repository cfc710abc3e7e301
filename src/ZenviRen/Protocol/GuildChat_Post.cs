/*
 * Posts a line to the caller's guild chat. Arg holds the text, and Ret returns the GuildChatEntry
 * for that line, whose chatIndex places it among the guild's other lines.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class GuildChat_Post
	{
		/// <summary>
		/// チャットの文
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string text;
			public Arg(string text)
			{
				this.text = text;
				Assert.IsNotNull(text, "must not be null: text string");
			}
		}

		/// <summary>
		/// チャットを書く: 書いたチャット
		/// </summary>
		public class Ret : IJsonMessage
		{
			public GuildChatEntry chat;
			public Ret(GuildChatEntry chat)
			{
				this.chat = chat;
				Assert.IsNotNull(chat, "must not be null: chat GuildChatEntry");
			}
		}
	}
}
