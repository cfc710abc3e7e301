/*
 * Adds a deck after the user's last one: the request carries its name, leader and cards, all
 * asserted non-null, and the reply gives the patch of the user's data with the slot the deck took.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Deck_AddDeck
	{
		/// <summary>
		/// A new deck, after the user's last one.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string name;
			public LeaderName leaderName;
			public List<CardName> cardNames;
			public Arg(string name, LeaderName leaderName, List<CardName> cardNames)
			{
				this.name = name;
				this.leaderName = leaderName;
				this.cardNames = cardNames;
				Assert.IsNotNull(name, "must not be null: name string");
				Assert.IsNotNull(leaderName, "must not be null: leaderName LeaderName");
				Assert.IsNotNull(cardNames, "must not be null: cardNames List<CardName>");
			}
		}

		/// <summary>
		/// The slot the new deck got.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			/// <summary>
			/// The slot index that later calls such as Deck_Rename, Deck_ModifyDeck and
			/// Deck_DeleteDeck take to name this deck.
			/// </summary>
			public int deckIndex;
			public Ret(DocumentPatch userPatch, int deckIndex)
			{
				this.userPatch = userPatch;
				this.deckIndex = deckIndex;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
