/*
 * Reads the caller's guild. Ret.guild is left unasserted because null is the reply when the caller
 * belongs to no guild.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_ReadMyGuild
	{
		/// <summary>
		/// なし
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// 所属ギルド（未所属ならnull）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public GuildInfo guild;
			public Ret(GuildInfo guild)
			{
				this.guild = guild;
			}
		}
	}
}
