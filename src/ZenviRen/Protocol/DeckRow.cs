using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// One of the user's decks, by its slot.
	/// </summary>
	public class DeckRow
	{
		public int deckIndex;
		public string name;
		public LeaderName leaderName;
		public List<CardName> cardNames;
	}
}
