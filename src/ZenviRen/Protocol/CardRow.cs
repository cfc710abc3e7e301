using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// A card the user owns: its level, the extra copies held, and when it was first got and last
	/// changed.
	/// </summary>
	public class CardRow
	{
		public CardName cardName;
		public int level;
		public int extra;
		public Timestamp firstCreatedAt;
		public Timestamp lastUpdatedAt;
	}
}
