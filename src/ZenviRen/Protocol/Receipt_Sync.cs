using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Receipt_Sync
	{
		/// <summary>
		/// /// Orig: なし
		/// /// New: なし（体裁のため残す）
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// /// Orig: 再同期情報
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentTableResync resync;
			/// <summary>
			/// The resync payload is required. The request carries no filter.
			/// </summary>
			public Ret(DocumentTableResync resync)
			{
				this.resync = resync;
				Assert.IsNotNull(resync, "must not be null: resync DocumentTableResync");
			}
		}
	}
}
