/*
 * Checks the deck code helper against the loaded card tables. A designed deck encodes and decodes
 * back to the same card names in the same order, and unreadable or out-of-range codes decode to
 * null. Decks that break the deck rules get no code at all.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using Xunit;
using ZenviRen.Data;

namespace Program.Tests.Data
{
    public class DeckCodeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so both table load stages run before every
        /// test.
        /// </summary>
        public DeckCodeTests()
        {
            DB.PreAssetBundleInit();
            DB.PostAssetBundleInit();
        }

        private static List<CardData> ToCardData(DeckInfo deck)
        {
            return deck.Cards.Select(card => DB.CardDataRepository.GetCardData(card.CardName)).ToList();
        }

        [Fact]
        public void DeckBecomesCodeAndCodeBecomesSameDeck()
        {
            var deck = (DeckInfo)DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName2);

            var code = DeckCodeHelper.Encode(ToCardData(deck));
            var ids = DeckCodeHelper.Decode(code);

            var allCards = DB.CardDataRepository.GetAllCard();
            // Decoded ids map back to cards by uniqueId; Single throws if an id matches no card or
            // more than one.
            var names = ids.Select(id => allCards.Single(card => card.uniqueId == id).name);
            Assert.Equal(deck.Cards.Select(card => card.CardName), names);
        }

        [Theory]
        [InlineData("not a code!")]
        [InlineData("")]
        [InlineData("fw==")]
        public void BadCodeIsRefused(string code)
        {
            // "fw==" is card id 127, past the end of the card table.
            Assert.Null(DeckCodeHelper.Decode(code));
        }

        [Fact]
        public void DeckOutsideTheRulesGetsNoCode()
        {
            var cards = ToCardData((DeckInfo)DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName1));

            // Eleven of the sample deck's cards are one short of a full deck.
            Assert.Null(DeckCodeHelper.Encode(cards.Take(11).ToList()));

            var costlyCharacter = cards.First(card => card.cardType.IsCharacterCard() && card.cost > 0);
            // Each zero-cost character is swapped for a costly one, so the deck keeps its size but
            // loses all its zero-cost characters.
            var fewVanilla = cards.Select(card => card.cardType.IsCharacterCard() && card.cost == 0 ? costlyCharacter : card).ToList();
            Assert.Null(DeckCodeHelper.Encode(fewVanilla));
        }
    }
}
