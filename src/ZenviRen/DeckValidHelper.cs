using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using ZenviRen.DeckEditor;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The rules a deck must meet to be played: its 12 slots filled, at least 3 cost-0 characters,
    /// and no event card in a roulette deck. Empty slots are entries with an empty card name.
    /// </summary>
    public static class DeckValidHelper
    {
        public const int VALID_CARD_COUNT = 12;
        public const int ZERO_COST_CHARACTER_COUNT = 3;

        /// <summary>
        /// The deck's validity as the editor last worked it out, with the filled card count.
        /// </summary>
        public class UpdateDeckValid : MessageBase
        {
            public DeckValidType DeckValidType;
            public int ValidCount;
            public int CurrentCount;
        }

        public static bool IsValid(List<CardInfo> cards, DeckType deckType)
        {
            return GetDeckValidType(cards.ConvertAll(card => card.CardName), deckType) == DeckValidType.Valid;
        }

        /// <summary>
        /// The first rule the deck breaks, checked in the order of DeckValidType.
        /// </summary>
        public static DeckValidType GetDeckValidType(List<string> cardNames, DeckType deckType)
        {
            var cards = new List<CardData>();
            foreach (var cardName in cardNames)
            {
                if (!cardName.IsNullOrEmpty())
                    cards.Add(CardDataRepository.GetCardData(cardName));
            }

            if (cards.Count != VALID_CARD_COUNT)
                return DeckValidType.IsNotFull;

            if (cards.FindAll(card => card.cardType.IsCharacterCard() && card.cost == 0).Count < ZERO_COST_CHARACTER_COUNT)
                return DeckValidType.ZeroCostCharacterLack;

            // Roulette decks are played without event cards; DeckAutoCompleteHelper picks none for
            // them.
            if (deckType == DeckType.Laboratory_Roulette && cards.Exists(card => card.cardType == CardType.EventCard))
                return DeckValidType.UnavailableAction;

            return DeckValidType.Valid;
        }
    }
}
