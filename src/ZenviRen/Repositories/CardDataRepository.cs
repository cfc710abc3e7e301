using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// Every card row, keyed by card name. A name missing from the table gives null; an empty
    /// name (a card view with no card yet) gives the default card's row.
    /// </summary>
    public partial class CardDataRepository : ICardFactory
    {
        private readonly Dictionary<string, CardData> cardDataTable;

        public CardDataRepository()
        {
            cardDataTable = BundleResources.LoadEncodedJson<Dictionary<string, CardData>>("Data/CardData");
            LoadViewTables();
        }

        public CardData GetCardData(string name)
        {
            CardData cardData;
            if (name != null && cardDataTable.TryGetValue(name == string.Empty ? DEFAULT_CARD_NAME : name, out cardData))
            {
                return cardData;
            }
            return null;
        }

        public CardData GetCardData(CardDesc desc)
        {
            return GetCardData(desc.Name);
        }

        public bool Contains(string name)
        {
            return name != null && cardDataTable.ContainsKey(name);
        }

        /// <summary>
        /// Every card row, in uniqueId order.
        /// </summary>
        public List<CardData> GetAllCard()
        {
            return cardDataTable.Values.OrderBy(x => x.uniqueId).ToList();
        }

        public List<string> GetAllCardNames()
        {
            return cardDataTable.Keys.ToList();
        }

        public List<string> GetAllCardNamesbyProgress(Progress progress)
        {
            return cardDataTable.Values.Where(x => x.progress == progress).Select(x => x.name).ToList();
        }
    }
}
