/*
 * Removes a member from the caller's guild and returns the guild as a non-null GuildInfo. The
 * member is named by user name, not by userId.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_Kick
	{
		/// <summary>
		/// メンバー名
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string userName;
			public Arg(string userName)
			{
				this.userName = userName;
				Assert.IsNotNull(userName, "must not be null: userName string");
			}
		}

		/// <summary>
		/// メンバーを追い出す: 所属ギルド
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
