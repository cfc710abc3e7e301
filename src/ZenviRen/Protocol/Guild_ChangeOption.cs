/*
 * Changes the guild's settings. Arg carries a complete GuildOption object, so every setting field
 * is sent even when only one differs. Ret returns the caller's guild as a non-null GuildInfo.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_ChangeOption
	{
		/// <summary>
		/// 新しい設定
		/// </summary>
		public class Arg : IJsonMessage
		{
			public GuildOption option;
			public Arg(GuildOption option)
			{
				this.option = option;
				Assert.IsNotNull(option, "must not be null: option GuildOption");
			}
		}

		/// <summary>
		/// ギルドの設定を変える: 所属ギルド
		/// </summary>
		public class Ret : IJsonMessage
		{
			public GuildInfo guild;
			public Ret(GuildInfo guild)
			{
				this.guild = guild;
				Assert.IsNotNull(guild, "must not be null: guild GuildInfo");
			}
		}
	}
}
