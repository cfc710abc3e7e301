/*
 * Ends a stage. The request names the stage type and id and carries the duel's finish record and
 * one achievement flag per star. The reply is a patch of the user's resources. All four argument
 * fields are reference types, and each is asserted non-null after it is stored.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_Finish
	{
		/// <summary>
		/// ステージ種類、ステージID、終了後必要情報、星の達成
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stageType;
			public string stageId;
			public DuelFinishRecord finishRecord;
			/// <summary>
			/// Only nullness is checked, so this message does not fix how many flags the list
			/// holds.
			/// </summary>
			public List<bool> star;
			public Arg(string stageType, string stageId, DuelFinishRecord finishRecord, List<bool> star)
			{
				this.stageType = stageType;
				this.stageId = stageId;
				this.finishRecord = finishRecord;
				this.star = star;
				Assert.IsNotNull(stageType, "must not be null: stageType string");
				Assert.IsNotNull(stageId, "must not be null: stageId string");
				Assert.IsNotNull(finishRecord, "must not be null: finishRecord DuelFinishRecord");
				Assert.IsNotNull(star, "must not be null: star List<bool>");
			}
		}

		/// <summary>
		/// ステージを終了する: ユーザのリソースの更新データ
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
