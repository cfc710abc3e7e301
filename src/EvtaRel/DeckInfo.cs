using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel
{
	/// <summary>
	/// A deck as the client, the server and the stage tables hand it around: a name, a leader
	/// card name and the cards in deck order. Stored as JSON with the property names below.
	/// </summary>
	public class DeckInfo
	{
		[JsonConstructor]
		public DeckInfo(string deckName, string leaderCard, List<CardInfo> cards)
		{
			DeckName = deckName;
			LeaderCard = leaderCard;
			Cards = cards ?? new List<CardInfo>();
		}

		/// <summary>
		/// A stage deck given as card names only: every card at level 1, no name and no leader.
		/// </summary>
		public DeckInfo(IEnumerable<string> cardNames)
			: this(cardNames, null)
		{
		}

		public DeckInfo(IEnumerable<string> cardNames, string leaderCard)
			: this(string.Empty, leaderCard, cardNames.Select(name => new CardInfo(name, 1)).ToList())
		{
		}

		[JsonProperty]
		public string DeckName { get; private set; }

		[JsonProperty]
		public string LeaderCard { get; private set; }

		[JsonProperty]
		public List<CardInfo> Cards { get; private set; }
	}
}
