/*
 * Answers one join request. Arg names the applicant, and the bool accept carries the decision
 * without any check. Ret returns a non-null GuildInfo for the caller's guild whichever way accept
 * is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_AnswerJoin
	{
		/// <summary>
		/// 申請したユーザ名、受けるかどうか
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string userName;
			public bool accept;
			public Arg(string userName, bool accept)
			{
				this.userName = userName;
				this.accept = accept;
				Assert.IsNotNull(userName, "must not be null: userName string");
			}
		}

		/// <summary>
		/// 加入申請に答える: 所属ギルド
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
