using System.Collections.Generic;
using SELRINOR.Network;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A mail of the user; RowId is the mail's id. template is its MailTemplate key and args the
	/// values it names: stage rewards [stage type, stage id], duel rewards [opponent's name], a
	/// shop purchase [item name]. parcelInput is what the mail carries; parcelOutput what it gave
	/// once delivered, null before. Rewards the server gives at once come as delivered mails.
	/// </summary>
	public class MailRow : DocumentRow
	{
		public string template;
		public List<string> args;
		public ParcelInput parcelInput;
		public ParcelOutput parcelOutput;
		public Timestamp createdAt;
		public Timestamp expireTime;
	}
}
