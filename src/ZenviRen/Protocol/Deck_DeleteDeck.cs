using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Deck_DeleteDeck
	{
		/// <summary>
		/// The deck to delete; the decks after it move up one slot.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public int deckIndex;
			public Arg(int deckIndex)
			{
				this.deckIndex = deckIndex;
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
