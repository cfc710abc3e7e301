/*
 * Request and response messages that deliver the parcel attached to one mail, identified by a
 * numeric mail ID. The response returns the user patch, asserted non-null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Mail_DeliverParcel
	{
		/// <summary>
		/// /// Orig: 運び物の配達先メールID
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public long mailId;
			public Arg(long mailId)
			{
				this.mailId = mailId;
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ
		/// /// New: 更新差分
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
