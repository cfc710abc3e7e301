/*
 * Request and response messages for removing mails given as a list of IDs. Both the list and the
 * returned user patch are asserted non-null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Mail_Remove
	{
		/// <summary>
		/// /// Orig: メールID群
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<long> mailIds;
			/// <summary>
			/// The constructor does not reject an empty list or duplicate IDs.
			/// </summary>
			public Arg(List<long> mailIds)
			{
				this.mailIds = mailIds;
				Assert.IsNotNull(mailIds, "must not be null: mailIds List<long>");
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ
		/// /// New: 既存互換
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
