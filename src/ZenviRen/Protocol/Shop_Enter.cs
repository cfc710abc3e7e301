/*
 * Entering the shop sends an empty request and gets back a patch of the user's resources, which
 * the reply constructor asserts is not null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Shop_Enter
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}
		/// <summary>
		/// ショップに入る: ユーザのリソースの更新データ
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
