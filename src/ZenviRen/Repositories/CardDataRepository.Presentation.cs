using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// How the cards and their triggers are presented in the duel, read on first use.
    /// </summary>
    public partial class CardDataRepository
    {
        /// <summary>
        /// The row that stands in for a card that has none.
        /// </summary>
        public const string DEFAULT_PRESENTATION_NAME = "Default";

        private Dictionary<string, CardPresentationData> cardPresentationDataTable;
        private Dictionary<string, TriggerPresentationData> triggerPresentationDataTable;

        private void LoadPresentationTables()
        {
            if (cardPresentationDataTable != null)
                return;

            cardPresentationDataTable = BundleResources.LoadEncodedJson<Dictionary<string, CardPresentationData>>("Data/CardPresentationData")
                                        ?? new Dictionary<string, CardPresentationData>();
            triggerPresentationDataTable = BundleResources.LoadEncodedJson<Dictionary<string, TriggerPresentationData>>("Data/TriggerPresentationData")
                                           ?? new Dictionary<string, TriggerPresentationData>();
        }

        /// <summary>
        /// A card with no row is presented as the Default row, or with no effects and no delays.
        /// </summary>
        public CardPresentationData GetCardPresentationData(string cardName)
        {
            LoadPresentationTables();
            CardPresentationData data;
            if (cardName != null && cardPresentationDataTable.TryGetValue(cardName, out data))
                return data;
            if (cardPresentationDataTable.TryGetValue(DEFAULT_PRESENTATION_NAME, out data))
                return data;
            return new CardPresentationData();
        }

        /// <summary>
        /// Null for a presentation name with no row.
        /// </summary>
        public TriggerPresentationData GetTriggerPresentationData(string presentationName)
        {
            LoadPresentationTables();
            TriggerPresentationData data;
            return presentationName != null && triggerPresentationDataTable.TryGetValue(presentationName, out data) ? data : null;
        }
    }
}
