/*
 * Request and response messages for claiming the star reward for one chapter of a named
 * collection. The response returns the user patch.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Collection_ReceiveStarReward
	{
		/// <summary>
		/// /// Orig: コレクション名
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 報酬を受け取るチャプター
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string collectionName;
			/// <summary>
			/// The chapter index is a string rather than a number, and both arguments are asserted
			/// non-null.
			/// </summary>
			public string chapterIndex;
			public Arg(string collectionName, string chapterIndex)
			{
				this.collectionName = collectionName;
				this.chapterIndex = chapterIndex;
				Assert.IsNotNull(collectionName, "must not be null: collectionName string");
				Assert.IsNotNull(chapterIndex, "must not be null: chapterIndex string");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（報酬で変化したデータ）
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
