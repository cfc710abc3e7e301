/*
 * Request and response messages for finishing an event stage. The client sends the stage ID, the
 * duel finish record and a list of star-clear flags, and gets back a user patch.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class EventStage_Finish
	{
		/// <summary>
		/// /// Orig: イベントステージのマスタ名
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 終了後必要情報
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 星影響クリア状況
		/// /// New: 星影響クリア状況
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string eventStageId;
			public DuelFinishRecord finishRecord;
			/// <summary>
			/// Star-clear flags; the constructor asserts only that the list is non-null, not its
			/// length or its contents.
			/// </summary>
			public List<bool> stars;
			public Arg(string eventStageId, DuelFinishRecord finishRecord, List<bool> stars)
			{
				this.eventStageId = eventStageId;
				this.finishRecord = finishRecord;
				this.stars = stars;
				// All three arguments are asserted non-null after they have been assigned.
				Assert.IsNotNull(eventStageId, "must not be null: eventStageId string");
				Assert.IsNotNull(finishRecord, "must not be null: finishRecord DuelFinishRecord");
				Assert.IsNotNull(stars, "must not be null: stars List<bool>");

			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（クエストの完了で変化したデータ）
		/// /// New: 既存互換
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
