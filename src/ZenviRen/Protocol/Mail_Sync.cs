using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Mail_Sync
	{
		/// <summary>
		/// /// Orig: なし
		/// /// New: なし（体裁を保つために残す）
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// /// Orig: 再同期データ
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentTableResync resync;
			/// <summary>
			/// The resync payload is required. The request carries no filter, so every call asks
			/// for the same table.
			/// </summary>
			public Ret(DocumentTableResync resync)
			{
				this.resync = resync;
				Assert.IsNotNull(resync, "must not be null: resync DocumentTableResync");
			}
		}
	}
}
