/*
 * Logs a session in with a token, such as the one Anonymous_NewUser returns, and gets back the
 * user's id with a resync of the user's tables.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Anonymous_LoginSession
	{
		/// <summary>
		/// ログイン用トークン
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string token;
			public Arg(string token)
			{
				this.token = token;
				Assert.IsNotNull(token, "must not be null: token string");
			}
		}

		/// <summary>
		/// セッションをユーザでログインさせる: ユーザID、ユーザの全テーブル
		/// </summary>
		public class Ret : IJsonMessage
		{
			public long userId;
			public List<DocumentTableResync> resyncList;
			public Ret(long userId, List<DocumentTableResync> resyncList)
			{
				this.userId = userId;
				this.resyncList = resyncList;
				// userId is a value and goes unchecked; the resync list must be present but may be
				// empty.
				Assert.IsNotNull(resyncList, "must not be null: resyncList List<DocumentTableResync>");
			}
		}
	}
}
