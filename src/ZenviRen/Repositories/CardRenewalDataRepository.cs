using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using SilvervineServerEngine;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// A card renewal: the cards as they were before it (their old rows, by card name), and the
    /// period in which their owners may decompose them, shown from DisplayStartTime and open while
    /// IsOpen until EndTime.
    /// </summary>
    public class CardRenewalDataRepository
    {
        private class Table
        {
            public bool IsOpen;
            public Timestamp DisplayStartTime;
            public Timestamp EndTime;
            public Dictionary<string, CardData> Cards = new Dictionary<string, CardData>();
        }

        private readonly Table table;

        public CardRenewalDataRepository()
        {
            table = BundleResources.LoadEncodedJson<Table>("Data/CardRenewalData") ?? new Table();
        }

        public bool IsOpen
        {
            get { return table.IsOpen; }
        }

        public Timestamp DisplayStartTime
        {
            get { return table.DisplayStartTime; }
        }

        public Timestamp EndTime
        {
            get { return table.EndTime; }
        }

        public List<CardName> GetAllBeforeCard()
        {
            return table.Cards.Keys.Select(x => EnumImpl<CardName>.FromRawValue(x)).ToList();
        }

        /// <summary>
        /// The card's row before the renewal; null for a card it did not change.
        /// </summary>
        public CardData GetCardData(string cardName)
        {
            CardData cardData;
            return cardName != null && table.Cards.TryGetValue(cardName, out cardData) ? cardData : null;
        }
    }
}
