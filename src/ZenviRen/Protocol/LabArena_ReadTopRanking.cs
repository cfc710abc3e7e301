using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class LabArena_ReadTopRanking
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
		/// A page of the ranking in rank order and the listed users by userId.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<PVPRanker> result;
			public Dictionary<long, UserCacheItem> userCaches;
			public Ret(List<PVPRanker> result, Dictionary<long, UserCacheItem> userCaches)
			{
				this.result = result;
				this.userCaches = userCaches;
				Assert.IsNotNull(result, "must not be null: result List<PVPRanker>");
				Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
			}
		}
	}
}
