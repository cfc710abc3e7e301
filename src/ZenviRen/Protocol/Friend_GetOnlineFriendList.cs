/*
 * Asks for the connected friends: Arg has no fields, and Ret holds one OnlineFriend per entry,
 * each a userId with a nullable DuelStatus. The list itself is asserted non-null but may be empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Friend_GetOnlineFriendList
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
		/// 接続中のフレンドとその状態
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<OnlineFriend> statusList;
			public Ret(List<OnlineFriend> statusList)
			{
				this.statusList = statusList;
				Assert.IsNotNull(statusList, "must not be null: statusList List<OnlineFriend>");
			}
		}
	}
}
