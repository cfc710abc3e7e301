/*
 * Request and response messages for completing a daily mission named by its master name. The
 * response returns the user patch of data that the completion changed.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class DailyMission_Complete
	{
		/// <summary>
		/// /// Orig: ミッションマスタ名
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string missionName;
			public Arg(string missionName)
			{
				this.missionName = missionName;
				// The name is asserted non-null after it has been assigned.
				Assert.IsNotNull(missionName, "must not be null: missionName string");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（ミッションの完了で変化したデータ）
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
