/*
 * Request and response messages for completing a quest event identified by its master name string.
 * The response returns the user patch of changed data.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Quest_CompleteQuestEvent
	{
		/// <summary>
		/// /// Orig: クエスト挑戦記録のマスタ名
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string questEventName;
			public Arg(string questEventName)
			{
				this.questEventName = questEventName;
				// Only nullness is asserted; the constructor does not check the name's content.
				Assert.IsNotNull(questEventName, "must not be null: questEventName string");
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
