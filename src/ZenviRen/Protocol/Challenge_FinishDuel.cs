/*
 * Request and response messages for finishing a challenge duel. The client sends the challenge
 * type, its result and the finish record, and the server answers with a user patch of the changes.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_FinishDuel
	{
		/// <summary>
		/// /// Orig: チャレンジタイプ
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 結果
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 終了後必要情報
		/// /// New: 終了後必要情報
		/// </summary>
		public class Arg : IJsonMessage
		{
			public ChallengeType challengeType;
			public PVPResult result;
			/// <summary>
			/// Only challengeType is asserted by the constructor; finishRecord is not checked, so a
			/// null record gets through construction.
			/// </summary>
			public DuelFinishRecord finishRecord;
			public Arg(ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord)
			{
				this.challengeType = challengeType;
				this.result = result;
				this.finishRecord = finishRecord;
				Assert.IsNotNull(challengeType, "must not be null: challengeType ChallengeType");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（対戦終了時に変化したデータ）
		/// /// New: 対戦終了時に変化したデータ（信憑性を担保できないデータは含まれない）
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
