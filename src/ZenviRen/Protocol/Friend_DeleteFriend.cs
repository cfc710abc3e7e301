/*
 * Handles removing a friend: Arg names the friend by user name, and Ret carries the DocumentPatch
 * for the caller's user data. Each constructor stores its argument first, then asserts that it is
 * not null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Friend_DeleteFriend
	{
		/// <summary>
		/// フレンドのユーザ名
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string friendName;
			public Arg(string friendName)
			{
				this.friendName = friendName;
				Assert.IsNotNull(friendName, "must not be null: friendName string");
			}
		}

		/// <summary>
		/// フレンドから外す: ユーザのリソースの更新データ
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
