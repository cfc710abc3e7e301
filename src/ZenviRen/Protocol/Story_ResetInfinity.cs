/*
 * Resets infinity mode, with a flag choosing whether a ticket is used. The reply is a user
 * resource patch asserted non-null; the bool argument needs no null check.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Story_ResetInfinity
	{
		/// <summary>
		/// チケットを使うかどうか
		/// </summary>
		public class Arg : IJsonMessage
		{
			public bool isUseTicket;
			public Arg(bool isUseTicket)
			{
				this.isUseTicket = isUseTicket;
			}
		}

		/// <summary>
		/// インフィニティをリセットする: ユーザのリソースの更新データ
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
