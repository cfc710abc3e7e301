using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ReadRanking
	{
		/// <summary>
		/// /// Orig: シーズンキー
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string seasonKey;
			public Arg(string seasonKey)
			{
				this.seasonKey = seasonKey;
			}
		}

		/// <summary>
		/// /// Orig: 自分情報
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: ランキング総数
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 1 ~ rangeMinTopの情報
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 自分周辺情報
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public ChallengeUserInfo myInfo;
			/// <summary>
			/// This is nullable, so a reply may leave the total out.
			/// </summary>
			public int? totalCount;
			public List<ChallengeUserInfo> topRankers;
			public List<ChallengeUserInfo> nearbyRankers;
			public List<ChallengeUserInfo> friends;
			/// <summary>
			/// None of these values is asserted. myInfo may be null, and each list may be null as
			/// well as empty.
			/// </summary>
			public Ret(ChallengeUserInfo myInfo, int? totalCount, List<ChallengeUserInfo> topRankers, List<ChallengeUserInfo> nearbyRankers, List<ChallengeUserInfo> friends)
			{
				this.myInfo = myInfo;
				this.totalCount = totalCount;
				this.topRankers = topRankers;
				this.nearbyRankers = nearbyRankers;
				this.friends = friends;
			}
		}
	}
}
