using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// The designed decks, keyed by deck name: the starter decks a new player gets, the sample
    /// decks of test duels and the AI practice opponents' decks. A name missing from the table
    /// gives null.
    /// </summary>
    public class InitialDeckDataRepository
    {
        public const string SampleDeckName1 = "SampleDeck1";
        public const string SampleDeckName2 = "SampleDeck2";

        private readonly Dictionary<string, SampleDeckData> deckTable;

        public InitialDeckDataRepository()
        {
            deckTable = BundleResources.LoadEncodedJson<Dictionary<string, SampleDeckData>>("Data/InitialDeckData");
        }

        public SampleDeckData Get(string name)
        {
            SampleDeckData deck;
            return name != null && deckTable.TryGetValue(name, out deck) ? deck : null;
        }

        /// <summary>
        /// The deck as the JSON of its DeckInfo, as the server takes it.
        /// </summary>
        public string GetString(string name)
        {
            return JsonConvert.SerializeObject((DeckInfo)Get(name));
        }

        /// <summary>
        /// The AI practice opponent's deck for a leader: the first deck in the table that is no
        /// starter deck and has that leader, or null.
        /// </summary>
        public DeckInfo GetAIPracticeDeck(string leaderName)
        {
            var deck = deckTable.Values.FirstOrDefault(x => !x.InitialDeck && x.LeaderCard == leaderName);
            return deck == null ? null : (DeckInfo)deck;
        }
    }
}
