/*
 * Request and response messages that set a card box's auto-reset rarity, given the box key and the
 * new CardRarity. The response returns a user patch.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class CardBox_WriteAutoResetRarity
	{
		/// <summary>
		/// /// Orig: 自動リセットを行う対象のカードボックスのキー
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 変更後の新しいレアリティ
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string cardBoxKey;
			public CardRarity newAutoResetRarity;
			public Arg(string cardBoxKey, CardRarity newAutoResetRarity)
			{
				this.cardBoxKey = cardBoxKey;
				this.newAutoResetRarity = newAutoResetRarity;
				Assert.IsNotNull(cardBoxKey, "must not be null: cardBoxKey string");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			/// <summary>
			/// This constructor does not assert the patch non-null, so a null patch gets through
			/// construction.
			/// </summary>
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
			}
		}
	}
}
