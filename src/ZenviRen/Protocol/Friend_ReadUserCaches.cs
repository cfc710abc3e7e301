/*
 * Looks up user caches by name. Arg lists the names and Ret lists the UserCacheItem entries. Names
 * with no match are dropped, so Ret can be shorter than Arg, and a position in the reply need not
 * hold the same name as that position in the request.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Friend_ReadUserCaches
	{
		/// <summary>
		/// 探すユーザの名前
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<string> userNames;
			public Arg(List<string> userNames)
			{
				this.userNames = userNames;
				Assert.IsNotNull(userNames, "must not be null: userNames List<string>");
			}
		}

		/// <summary>
		/// 見つかったユーザの情報（名前の順、見つからない名前は抜ける）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<UserCacheItem> userCaches;
			public Ret(List<UserCacheItem> userCaches)
			{
				this.userCaches = userCaches;
				Assert.IsNotNull(userCaches, "must not be null: userCaches List<UserCacheItem>");
			}
		}
	}
}
