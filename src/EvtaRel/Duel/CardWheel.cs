using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// A player's slot machine wheel: the cards the machine can still give. It starts with the
    /// whole deck; a card leaves the wheel when the machine gives it.
    /// </summary>
    public class CardWheel
    {
        [JsonProperty("cards")]
        private List<CardDesc> cards;

        public CardWheel(Duel duel, Deck deck)
        {
            cards = new List<CardDesc>(deck.GetCards());
        }

        [JsonConstructor]
        public CardWheel(List<CardDesc> cards)
        {
            this.cards = cards ?? new List<CardDesc>();
        }

        public List<CardDesc> GetCardList()
        {
            return new List<CardDesc>(cards);
        }

        [JsonIgnore]
        public List<int> CardIdList
        {
            get { return cards.Select(card => card.CardId).ToList(); }
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get { return cards.Count == 0; }
        }

        public void SetCards(List<CardDesc> newCards)
        {
            cards = new List<CardDesc>(newCards);
        }

        public void RemoveCard(int cardId)
        {
            cards.RemoveAll(card => card.CardId == cardId);
        }

        /// <summary>
        /// The same wheel over the cards of the given deck.
        /// </summary>
        public CardWheel Clone(Deck deck)
        {
            return new CardWheel(cards.Select(card => deck.FindCardById(card.CardId) ?? card).ToList());
        }
    }
}
