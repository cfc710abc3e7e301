using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class AIDuel_Start
	{
		/// <summary>
		/// /// Orig: デッキ番号(0,1,2,3)
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 相手が使用するリーダー名
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: 相手に使用するデッキのコード文字列
		/// /// New: 既存互換
		/// /// </summary>
		public class Arg : IJsonMessage
		{
			/// <summary>
			/// Deck slot from 0 to 3. The constructor does not range-check it, so keeping it in
			/// bounds is up to the caller.
			/// </summary>
			public int deckIndex;
			public LeaderName aiLeaderName;
			public string aiDeckString;
			public Arg(int deckIndex, LeaderName aiLeaderName, string aiDeckString)
			{
				this.deckIndex = deckIndex;
				this.aiLeaderName = aiLeaderName;
				this.aiDeckString = aiDeckString;
				Assert.IsNotNull(aiLeaderName, "must not be null: aiLeaderName LeaderName");
				Assert.IsNotNull(aiDeckString, "must not be null: aiDeckString string");

			}
		}

		/// <summary>
		/// /// Orig: AIとの対戦を開始する
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: ユーザのリソースの更新データ（開始時に変化したデータ）
		/// /// New: 開始時に変化したデータ
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			/// <summary>
			/// Unlike most replies in this set, userPatch is not asserted here, so a null patch is
			/// accepted.
			/// </summary>
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
			}
		}
	}
}
