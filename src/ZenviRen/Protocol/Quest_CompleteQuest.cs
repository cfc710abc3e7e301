/*
 * Request and response messages for completing a quest named by its master name. The response
 * returns the user patch of data that the completion changed.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Quest_CompleteQuest
	{
		/// <summary>
		/// /// Orig: クエストマスタ名
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string questName;
			public Arg(string questName)
			{
				this.questName = questName;
				// The quest name is checked non-null only after the field has been set.
				Assert.IsNotNull(questName, "must not be null: questName string");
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
