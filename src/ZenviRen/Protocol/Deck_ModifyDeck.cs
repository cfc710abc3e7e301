using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Deck_ModifyDeck
	{
		/// <summary>
		/// The deck of the slot, as it is now: its leader and its cards in slot order, an empty
		/// name for an empty slot.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int deckIndex;
			public LeaderName leaderName;
			public List<CardName> cardNames;
			public Arg(int deckIndex, LeaderName leaderName, List<CardName> cardNames)
			{
				this.deckIndex = deckIndex;
				this.leaderName = leaderName;
				this.cardNames = cardNames;
				Assert.IsNotNull(leaderName, "must not be null: leaderName LeaderName");
				Assert.IsNotNull(cardNames, "must not be null: cardNames List<CardName>");
			}
		}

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
