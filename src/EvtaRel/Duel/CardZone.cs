using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// An ordered pile of a player's cards, kept as card ids. The CardDesc of each id is looked up
    /// in the player's cards (deck and tokens), which the owning Player binds after building,
    /// copying or reading the zone.
    /// </summary>
    public abstract class CardZone
    {
        [JsonProperty("cardIds")]
        protected List<int> cardIds;

        [JsonIgnore]
        private Func<int, CardDesc> lookup;

        protected CardZone(List<int> cardIds)
        {
            this.cardIds = cardIds ?? new List<int>();
        }

        [JsonIgnore]
        public List<int> CardIdList
        {
            get { return cardIds; }
        }

        [JsonIgnore]
        public int Count
        {
            get { return cardIds.Count; }
        }

        internal void Bind(Func<int, CardDesc> cardLookup)
        {
            lookup = cardLookup;
        }

        public List<CardDesc> GetCardList()
        {
            return cardIds.Select(id => lookup(id)).Where(card => card != null).ToList();
        }

        public bool HasCard(int cardId)
        {
            return cardIds.Contains(cardId);
        }

        public CardDesc FindCardById(int cardId)
        {
            return cardIds.Contains(cardId) ? lookup(cardId) : null;
        }

        /// <summary>
        /// The first card with the name, from the front of the zone.
        /// </summary>
        public CardDesc FindCardByName(string cardName)
        {
            foreach (var id in cardIds)
            {
                var card = lookup(id);
                if (card != null && card.Name == cardName) return card;
            }
            return null;
        }

        public void AddCard(int cardId)
        {
            cardIds.Add(cardId);
        }

        public void InsertCard(int index, int cardId)
        {
            cardIds.Insert(index, cardId);
        }

        public bool RemoveCard(int cardId)
        {
            return cardIds.Remove(cardId);
        }

        public void Clear()
        {
            cardIds.Clear();
        }
    }

    public class Hand : CardZone
    {
        [JsonConstructor]
        public Hand(List<int> cardIds) : base(cardIds)
        {
        }

        public Hand() : base(null)
        {
        }

        /// <summary>
        /// A hand holding the given cards, looked up in the given deck.
        /// </summary>
        public Hand Clone(Deck deck, List<CardDesc> cardList)
        {
            var hand = new Hand(cardList.Select(card => card.CardId).ToList());
            hand.Bind(id => deck.FindCardById(id) ?? cardList.FirstOrDefault(card => card.CardId == id));
            return hand;
        }
    }

    /// <summary>
    /// The draw pile. Index 0 is the top.
    /// </summary>
    public class Library : CardZone
    {
        [JsonConstructor]
        public Library(List<int> cardIds) : base(cardIds)
        {
        }

        public Library() : base(null)
        {
        }

        [JsonIgnore]
        public int? Top
        {
            get { return cardIds.Count > 0 ? cardIds[0] : (int?)null; }
        }
    }

    /// <summary>
    /// Cards that have been used, discarded or knocked out.
    /// </summary>
    public class UsedZone : CardZone
    {
        [JsonConstructor]
        public UsedZone(List<int> cardIds) : base(cardIds)
        {
        }

        public UsedZone() : base(null)
        {
        }
    }
}
