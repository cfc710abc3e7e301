/*
 * Request and response messages for using a booster pack ticket. The request names the ticket by a
 * numeric ID, and the response returns both the user patch and the generated cards.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Booster_UseTicket
	{
		/// <summary>
		/// /// Orig: ブースターパック券のID
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public long ticketId;
			public Arg(long ticketId)
			{
				this.ticketId = ticketId;
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（ブースター券利用で変化したデータ）
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 生成したブースターのカード群
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public ParcelOutput parcel;
			public Ret(DocumentPatch userPatch, ParcelOutput parcel)
			{
				this.userPatch = userPatch;
				this.parcel = parcel;
				// Both response fields are asserted non-null, and only after they have been
				// assigned.
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(parcel, "must not be null: parcel ParcelOutput");
			}
		}
	}
}
