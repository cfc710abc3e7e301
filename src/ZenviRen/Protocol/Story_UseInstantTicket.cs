/*
 * Uses instant completion tickets on a stage: the request names the stage type and id and how many
 * tickets to spend, and the reply patches the user's resources. Both strings are asserted
 * non-null; count is not checked, so its range is left to the receiving side.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_UseInstantTicket
	{
		/// <summary>
		/// ステージ種類、ステージID、枚数
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stageType;
			public string stageId;
			public int count;
			public Arg(string stageType, string stageId, int count)
			{
				this.stageType = stageType;
				this.stageId = stageId;
				this.count = count;
				Assert.IsNotNull(stageType, "must not be null: stageType string");
				Assert.IsNotNull(stageId, "must not be null: stageId string");
			}
		}

		/// <summary>
		/// 即時完了券を使う: ユーザのリソースの更新データ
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
