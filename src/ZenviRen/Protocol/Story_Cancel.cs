/*
 * Abandons a stage of a given type, sending the duel's finish record, and receives a patch of the
 * user's resources. Only the stage type is sent, not its id. Unlike the ranking finish messages,
 * both argument fields are asserted non-null here.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_Cancel
	{
		/// <summary>
		/// ステージ種類、終了後必要情報
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stageType;
			public DuelFinishRecord finishRecord;
			public Arg(string stageType, DuelFinishRecord finishRecord)
			{
				this.stageType = stageType;
				this.finishRecord = finishRecord;
				Assert.IsNotNull(stageType, "must not be null: stageType string");
				Assert.IsNotNull(finishRecord, "must not be null: finishRecord DuelFinishRecord");
			}
		}

		/// <summary>
		/// ステージを中断する: ユーザのリソースの更新データ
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
