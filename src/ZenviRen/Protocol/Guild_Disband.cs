using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// Disbands the caller's guild. Arg has no fields because the target is the caller's own guild.
	/// Ret holds only the DocumentPatch, with no GuildInfo.
	/// </summary>
	public class Guild_Disband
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
		/// ギルドを解散する（ギルドマスターのみ）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
