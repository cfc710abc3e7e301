/*
 * Starts a practice duel against the AI with one deck slot, given in its summary as 0 to 3. The
 * constructor only stores that value, so the range rests on the caller. The reply is a user
 * resource patch.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_StartAIPractice
	{
		/// <summary>
		/// デッキ番号(0,1,2,3)
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int deckIndex;
			public Arg(int deckIndex)
			{
				this.deckIndex = deckIndex;
			}
		}

		/// <summary>
		/// AIとの練習対戦を開始する: ユーザのリソースの更新データ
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
