/*
 * Renames the deck in a slot; deckIndex is the slot Deck_AddDeck returned, and it moves up by one
 * when Deck_DeleteDeck removes an earlier deck.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Deck_Rename
	{
		public class Arg : IJsonMessage
		{
			public int deckIndex;
			public string name;
			public Arg(int deckIndex, string name)
			{
				this.deckIndex = deckIndex;
				this.name = name;
				Assert.IsNotNull(name, "must not be null: name string");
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
