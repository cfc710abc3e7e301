/*
 * Request and response messages for cancelling an event stage. The client sends the duel finish
 * record and receives a user patch.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class EventStage_Cancel
	{
		/// <summary>
		/// /// Orig: 終了後必要情報
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public DuelFinishRecord finishRecord;
			public Arg(DuelFinishRecord finishRecord)
			{
				this.finishRecord = finishRecord;
				// The finish record is required here and asserted non-null, while no stage ID is
				// sent at all.
				Assert.IsNotNull(finishRecord, "must not be null: finishRecord DuelFinishRecord");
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
