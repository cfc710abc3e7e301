using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// The card the user asked the guild for; no new request before expire.
	/// </summary>
	public class CardRequestRow
	{
		public string cardName;
		public long chatIndex;
		public Timestamp expire;
	}
}
