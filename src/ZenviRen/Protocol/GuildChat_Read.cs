/*
 * Fetches a window of guild chat together with a DocumentPatch for the caller's data, so one call
 * refreshes the chat view and brings the patch to apply. Both Ret fields are asserted non-null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class GuildChat_Read
	{
		/// <summary>
		/// 読む件数（最新から）
		/// </summary>
		public class Arg : IJsonMessage
		{
			/// <summary>
			/// count is taken from the newest line backwards, but Ret lists the lines oldest first,
			/// so the last entry is the most recent. The value is not range-checked here.
			/// </summary>
			public int count;
			public Arg(int count)
			{
				this.count = count;
			}
		}

		/// <summary>
		/// ギルドチャット（古い順）、ユーザのリソースの更新データ（他のメンバーが支援したカードなど）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public List<GuildChatEntry> chats;
			public Ret(DocumentPatch userPatch, List<GuildChatEntry> chats)
			{
				this.userPatch = userPatch;
				this.chats = chats;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(chats, "must not be null: chats List<GuildChatEntry>");
			}
		}
	}
}
