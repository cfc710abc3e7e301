/*
 * Batch form of parcel delivery. The request carries a list of mail IDs, asserted non-null, and
 * the response returns a single user patch.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Mail_DeliverParcelMany
	{
		/// <summary>
		/// /// Orig: 運び物の配達先メールID
		/// /// New: 既存互換
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<long> mailIds;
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
				// The patch is not asserted non-null in this response.
				this.userPatch = userPatch;
			}
		}
	}
}
