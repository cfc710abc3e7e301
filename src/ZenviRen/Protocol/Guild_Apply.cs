/*
 * Applies to join a guild, giving its id and a non-null introduction text.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_Apply
	{
		/// <summary>
		/// 入りたいギルドのID、自己紹介
		/// </summary>
		public class Arg : IJsonMessage
		{
			public long guildId;
			public string introduce;
			public Arg(long guildId, string introduce)
			{
				this.guildId = guildId;
				this.introduce = introduce;
				Assert.IsNotNull(introduce, "must not be null: introduce string");
			}
		}

		/// <summary>
		/// 加入を申請する（公開ギルドはすぐ加入）: 所属ギルド（申請中ならnull）
		/// </summary>
		public class Ret : IJsonMessage
		{
			/// <summary>
			/// Unlike most of the other guild replies, guild is not asserted here, because null is
			/// the normal reply while the application waits for an answer.
			/// </summary>
			public GuildInfo guild;
			public Ret(GuildInfo guild)
			{
				this.guild = guild;
			}
		}
	}
}
