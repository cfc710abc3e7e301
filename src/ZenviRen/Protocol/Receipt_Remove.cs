/*
 * Request and response messages for removing receipts, given as a list of mail IDs. Both the list
 * and the returned user patch are asserted non-null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Receipt_Remove
	{
		/// <summary>
		/// /// Orig: メールID群
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<long> mailIds;
			/// <summary>
			/// The constructor does not check the list's contents, so duplicates and an empty list
			/// both get through.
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
