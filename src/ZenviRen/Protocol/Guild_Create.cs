/*
 * Creates a guild: Arg gives the guild's name and its GuildOption, and Ret returns the new
 * GuildInfo.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_Create
	{
		/// <summary>
		/// ギルド名、ギルドの設定
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string guildName;
			public GuildOption option;
			public Arg(string guildName, GuildOption option)
			{
				this.guildName = guildName;
				this.option = option;
				Assert.IsNotNull(guildName, "must not be null: guildName string");
				Assert.IsNotNull(option, "must not be null: option GuildOption");
			}
		}

		/// <summary>
		/// ギルドを作る: ユーザのリソースの更新データ、作ったギルド
		/// </summary>
		public class Ret : IJsonMessage
		{
			/// <summary>
			/// The reply carries the caller's DocumentPatch next to the guild, so the client can
			/// update its user data and its guild view from one reply. Each of the four constructor
			/// arguments in this file is asserted non-null.
			/// </summary>
			public DocumentPatch userPatch;
			public GuildInfo guild;
			public Ret(DocumentPatch userPatch, GuildInfo guild)
			{
				this.userPatch = userPatch;
				this.guild = guild;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(guild, "must not be null: guild GuildInfo");
			}
		}
	}
}
