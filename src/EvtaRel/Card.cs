using EvtaRel.Data;

namespace EvtaRel
{
    /// <summary>
    /// A card made from its table row, as the screens show it outside a duel (a leader's figure,
    /// its name).
    /// </summary>
    public class Card
    {
        public readonly CardData CardData;

        public Card(CardData cardData)
        {
            CardData = cardData;
        }

        /// <summary>
        /// How the card's art is laid out in the detail view and in the illustration view.
        /// </summary>
        public CardViewData CardDetailViewData
        {
            get { return ZenviRen.Data.DB.CardDataRepository.FindCardDetailViewData(CardData.name); }
        }

        public CardViewData CardIllustViewData
        {
            get { return ZenviRen.Data.DB.CardDataRepository.FindCardIllustViewData(CardData.name); }
        }
    }
}
