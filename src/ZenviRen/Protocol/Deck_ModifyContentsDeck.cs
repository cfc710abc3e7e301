using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Deck_ModifyContentsDeck
	{
		/// <summary>
		/// A content's own deck (the lab arena's, the roulette's), by the name of its deck type: its
		/// leader and its cards in slot order, an empty name for an empty slot.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string deckType;
			public LeaderName leaderName;
			public List<CardName> cardNames;
			public Arg(string deckType, LeaderName leaderName, List<CardName> cardNames)
			{
				this.deckType = deckType;
				this.leaderName = leaderName;
				this.cardNames = cardNames;
				Assert.IsNotNull(deckType, "must not be null: deckType string");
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
