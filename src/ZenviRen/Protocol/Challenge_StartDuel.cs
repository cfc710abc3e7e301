/*
 * Request and response messages for starting a challenge duel. The client picks a challenge type
 * and a deck index, and the server replies with the chosen opponent, a user patch and the duel
 * serialized as a string.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_StartDuel
	{
		/// <summary>
		/// /// Orig: チャレンジタイプ
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: デッキ番号(0, 1, 2, 3)
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public ChallengeType challengeType;
			/// <summary>
			/// Deck number; the doc comment lists 0 to 3, but the constructor does not check the
			/// range.
			/// </summary>
			public int deckIndex;
			public Arg(ChallengeType challengeType, int deckIndex)
			{
				this.challengeType = challengeType;
				this.deckIndex = deckIndex;
				Assert.IsNotNull(challengeType, "must not be null: challengeType ChallengeType");
			}
		}

		/// <summary>
		/// /// Orig: 決まった対戦相手
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: ユーザのリソースの更新データ（開始時に変化したデータ）
		/// /// New: 開始時に変化したデータ
		/// /// 
		/// /// Orig: 対戦情報
		/// /// New: 対戦情報
		/// </summary>
		public class Ret : IJsonMessage
		{
			public ChallengeUserInfo opponent;
			public DocumentPatch userPatch;
			public string serializedDuel;
			public Ret(ChallengeUserInfo opponent, DocumentPatch userPatch, string serializedDuel)
			{
				this.opponent = opponent;
				this.userPatch = userPatch;
				this.serializedDuel = serializedDuel;
				// All three response fields are asserted non-null after they have been assigned.
				Assert.IsNotNull(opponent, "must not be null: opponent ChallengeUserInfo");
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
				Assert.IsNotNull(serializedDuel, "must not be null: serializedDuel string");
			}
		}
	}
}
