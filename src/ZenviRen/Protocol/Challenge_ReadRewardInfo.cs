using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ReadRewardInfo
	{
		/// <summary>
		/// /// Orig: なし
		/// /// New: 省略予定
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// /// Orig: 報酬が利用可能か
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 前回のランキング順位
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 前回のシーズンにおける成績
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public bool available;
			/// <summary>
			/// rank is nullable and separate from available. Neither rank nor record is asserted,
			/// so either may be missing.
			/// </summary>
			public int? rank;
			public ChallengeSeasonRecordRow record;
			public Ret(bool available, int? rank, ChallengeSeasonRecordRow record)
			{
				this.available = available;
				this.rank = rank;
				this.record = record;
			}
		}
	}
}
