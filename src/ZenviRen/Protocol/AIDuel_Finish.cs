/*
 * Request and response messages for finishing a duel against the AI. The request has no fields,
 * and the response returns the user patch plus an optional result decided by the server.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class AIDuel_Finish
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// /// Orig: AIとの対戦を終了する
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: ユーザのリソースの更新データ（対戦終了時に変化したデータ）
		/// /// New: 対戦終了時に変化したデータ
		/// /// 
		/// /// Orig: サーバー判定の勝敗
		/// /// New: サーバー判定の勝敗
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			/// <summary>
			/// Nullable and not asserted by the constructor, so a response may leave the result
			/// out.
			/// </summary>
			public PVPResult? serverResult;
			public Ret(DocumentPatch userPatch, PVPResult? serverResult)
			{
				this.userPatch = userPatch;
				this.serverResult = serverResult;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
