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
    }
}
