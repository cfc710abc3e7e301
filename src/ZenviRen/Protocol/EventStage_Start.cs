/*
 * Request and response messages for starting an event stage with a chosen deck, optionally
 * spending an entrance ticket. The response returns the user patch of data changed at start.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class EventStage_Start
	{
		/// <summary>
		/// /// Orig: イベントステージのマスタ名
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: デッキ番号(0, 1, 2, 3)
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 入場券を使うか
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string eventStageId;
			/// <summary>
			/// Deck number, documented as 0 to 3 but not range-checked here.
			/// </summary>
			public int deckIndex;
			/// <summary>
			/// True when an entrance ticket should be used to enter the stage.
			/// </summary>
			public bool isUsingEntranceTicket;
			public Arg(string eventStageId, int deckIndex, bool isUsingEntranceTicket)
			{
				this.eventStageId = eventStageId;
				this.deckIndex = deckIndex;
				this.isUsingEntranceTicket = isUsingEntranceTicket;
				Assert.IsNotNull(eventStageId, "must not be null: eventStageId string");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（開始時に変化したデータ）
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
