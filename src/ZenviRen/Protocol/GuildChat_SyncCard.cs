/*
 * Request and response messages for a card resync. The empty request yields a DocumentTableResync,
 * asserted non-null, which lists what the client must resync.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class GuildChat_SyncCard
	{
		/// <summary>
		/// なし
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// 一部の不整合を解消する
		/// </summary>
		public class Ret : IJsonMessage
		{
			/// <summary>
			/// 再同期が必要なもの
			/// コスチューム、さらに絞り込んだカード名情報（video2以降に追加されたもの）
			/// </summary>
			public DocumentTableResync resyncList;
			public Ret(DocumentTableResync resyncList)
			{
				this.resyncList = resyncList;
				Assert.IsNotNull(resyncList, "must not be null: resyncList DocumentTableResync");
			}
		}
	}
}
