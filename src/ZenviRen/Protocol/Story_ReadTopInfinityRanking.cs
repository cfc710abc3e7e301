using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_ReadTopInfinityRanking
	{
		/// <summary>
		/// The rank to read from.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int from;
			public Arg(int from)
			{
				this.from = from;
			}
		}

		/// <summary>
		/// More of the top infinity ranking: the rankers in rank order and the listed users by
		/// userId.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<InfinityRanker> result;
			public Dictionary<long, UserCacheItem> userCaches;
			public Ret(List<InfinityRanker> result, Dictionary<long, UserCacheItem> userCaches)
			{
				this.result = result;
				this.userCaches = userCaches;
				Assert.IsNotNull(result, "must not be null: result List<InfinityRanker>");
				Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
			}
		}
	}
}
