/*
 * Resyncs the caller's friend and request tables in one call. Arg has no fields, and Ret brings a
 * list of DocumentTableResync entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Friend_SyncFriend
	{
		/// <summary>
		/// なし
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// フレンドと申請の表の再同期データ、その相手のユーザ情報（ユーザIDごと）
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<DocumentTableResync> resyncList;
			/// <summary>
			/// Keyed by user id, so the user in a resynced row is found with a lookup instead of a
			/// search. Both collections are asserted non-null after both have been assigned.
			/// </summary>
			public Dictionary<long, UserCacheItem> userCaches;
			public Ret(List<DocumentTableResync> resyncList, Dictionary<long, UserCacheItem> userCaches)
			{
				this.resyncList = resyncList;
				this.userCaches = userCaches;
				Assert.IsNotNull(resyncList, "must not be null: resyncList List<DocumentTableResync>");
				Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
			}
		}
	}
}
