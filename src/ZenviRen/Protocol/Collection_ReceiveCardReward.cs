/*
 * Request and response messages for claiming a collection's card reward, with the collection named
 * by a string. The response returns the user patch of changed data.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Collection_ReceiveCardReward
	{
		/// <summary>
		/// /// Orig: コレクション名
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string collectionName;
			public Arg(string collectionName)
			{
				this.collectionName = collectionName;
				// The collection name is asserted non-null after it has been stored.
				Assert.IsNotNull(collectionName, "must not be null: collectionName string");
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
