/*
 * Request and reply of the attend call: the request carries nothing, and the reply holds the patch
 * of the user's data, which its constructor asserts is present.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Account_Attend
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// 出席する: ユーザのリソースの更新データ（報酬はメールで届く）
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
