using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_ReadInfinityRanking
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The infinity ranking: the user's own entry (null when not ranked), the top and the
		/// nearby rankers, and the listed users by userId.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public InfinityRanker myInfo;
			public List<InfinityRanker> topRankers;
			public List<InfinityRanker> nearbyRankers;
			public Dictionary<long, UserCacheItem> userCaches;
			public Ret(InfinityRanker myInfo, List<InfinityRanker> topRankers, List<InfinityRanker> nearbyRankers, Dictionary<long, UserCacheItem> userCaches)
			{
				this.myInfo = myInfo;
				this.topRankers = topRankers;
				this.nearbyRankers = nearbyRankers;
				this.userCaches = userCaches;
				Assert.IsNotNull(topRankers, "must not be null: topRankers List<InfinityRanker>");
				Assert.IsNotNull(nearbyRankers, "must not be null: nearbyRankers List<InfinityRanker>");
				Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
			}
		}
	}
}
