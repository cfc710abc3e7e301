/*
 * Request and response messages for resuming a challenge duel of a given challenge type. The
 * response has no fields and returns no data.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ResumeDuel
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

		public class Ret : IJsonMessage
		{
			public Ret()
			{
			}
		}
	}
}
