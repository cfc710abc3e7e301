/*
 * Searches guilds by name. guildName is asserted non-null, so recommendations are requested with
 * an empty string rather than with null. Ret's list is non-null but may be empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_Search
	{
		/// <summary>
		/// 探すギルド名（空なら推薦）
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string guildName;
			public Arg(string guildName)
			{
				this.guildName = guildName;
				Assert.IsNotNull(guildName, "must not be null: guildName string");
			}
		}

		/// <summary>
		/// 見つかったギルド
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<GuildInfo> guilds;
			public Ret(List<GuildInfo> guilds)
			{
				this.guilds = guilds;
				Assert.IsNotNull(guilds, "must not be null: guilds List<GuildInfo>");
			}
		}
	}
}
