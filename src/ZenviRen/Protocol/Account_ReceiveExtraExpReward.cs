/*
 * Request and reply for taking the extra-exp reward: the request is empty, and the reply holds the
 * patch of the user's data and the parcel given.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Account_ReceiveExtraExpReward
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// 追加経験値報酬を受け取る: ユーザのリソースの更新データ、配布した物（なければnull）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public ParcelOutput parcel;
			public Ret(DocumentPatch userPatch, ParcelOutput parcel)
			{
				this.userPatch = userPatch;
				this.parcel = parcel;
				// The parcel is left unchecked, so a reply with nothing given still constructs.
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
