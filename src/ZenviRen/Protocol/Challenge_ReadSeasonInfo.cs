/*
 * Request and response messages that read challenge season information for a given challenge type.
 * The response returns the previous season and the current season's schedule.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ReadSeasonInfo
	{
		/// <summary>
		/// /// Orig: チャレンジタイプ
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public ChallengeType challengeType;
			public Arg(ChallengeType challengeType)
			{
				this.challengeType = challengeType;
				Assert.IsNotNull(challengeType, "must not be null: challengeType ChallengeType");
			}
		}

		/// <summary>
		/// /// Orig: 前回のシーズンの情報
		/// /// New: 効率化のため削減
		/// /// 
		/// /// Orig: 今回のシーズンのスケジュール情報
		/// /// New: 効率化のため削減
		/// </summary>
		public class Ret : IJsonMessage
		{
			public PVPSeason lastSeason;
			public ScheduleRow schedule;
			/// <summary>
			/// Neither field is asserted non-null, so either may be null in a response.
			/// </summary>
			public Ret(PVPSeason lastSeason, ScheduleRow schedule)
			{
				this.lastSeason = lastSeason;
				this.schedule = schedule;
			}
		}
	}
}
