/*
 * Starts a stage: the request gives the stage type and id and the deck slot to play with, and the
 * reply is a user resource patch. The two strings are asserted non-null; deckIndex is an int and
 * is not range checked here.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_Start
	{
		/// <summary>
		/// ステージ種類、ステージID、デッキ番号
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string stageType;
			public string stageId;
			public int deckIndex;
			public Arg(string stageType, string stageId, int deckIndex)
			{
				this.stageType = stageType;
				this.stageId = stageId;
				this.deckIndex = deckIndex;
				Assert.IsNotNull(stageType, "must not be null: stageType string");
				Assert.IsNotNull(stageId, "must not be null: stageId string");
			}
		}

		/// <summary>
		/// ステージを開始する: ユーザのリソースの更新データ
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
