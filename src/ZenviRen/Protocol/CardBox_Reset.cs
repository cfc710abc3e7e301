/*
 * Request and response messages for resetting a card box named by a string key. The response
 * returns a user patch describing what the reset changed.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class CardBox_Reset
	{
		/// <summary>
		/// /// Orig: リセットするカードボックスのキー
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string cardBoxKey;
			public Arg(string cardBoxKey)
			{
				this.cardBoxKey = cardBoxKey;
				// The key is asserted non-null only after it has been stored in the field.
				Assert.IsNotNull(cardBoxKey, "must not be null: cardBoxKey string");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（リセットで変化したデータ）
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
