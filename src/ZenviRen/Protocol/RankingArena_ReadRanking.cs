using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class RankingArena_ReadRanking
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The season's ranking: the user's own entry (null when not ranked), the top and the
		/// nearby rankers, and the listed users by userId.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public PVPRanker myInfo;
			public List<PVPRanker> topRankers;
			public List<PVPRanker> nearbyRankers;
			public Dictionary<long, UserCacheItem> userCaches;
			public Ret(PVPRanker myInfo, List<PVPRanker> topRankers, List<PVPRanker> nearbyRankers, Dictionary<long, UserCacheItem> userCaches)
			{
				this.myInfo = myInfo;
				this.topRankers = topRankers;
				this.nearbyRankers = nearbyRankers;
				this.userCaches = userCaches;
				Assert.IsNotNull(topRankers, "must not be null: topRankers List<PVPRanker>");
				Assert.IsNotNull(nearbyRankers, "must not be null: nearbyRankers List<PVPRanker>");
				Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
			}
		}
	}
}
