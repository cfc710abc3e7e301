using System.Linq;
using EvtaRel;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DeckEditor;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;

namespace Program.Tests.Deck
{
    /// <summary>
    /// From the main menu to the deck editor; a new deck is made, a card is put in it and
    /// the deck is saved to the server; DeckModule reads it back. A deck code of the starter deck
    /// fills the new deck with the same cards.
    /// </summary>
    public class DeckEditorTests : TestHost
    {
        [Fact]
        public void ACardPutInANewDeckIsSavedAndADeckCodeGivesTheSameDeck()
        {
            DeckEditorSceneModule.ChangeBinder binder = null;
            DeckEditorSceneModule.ChangeDeck deck = null;
            GameSystem.Dispatcher.RegisterHandler<DeckEditorSceneModule.ChangeBinder>(m => binder = m);
            GameSystem.Dispatcher.RegisterHandler<DeckEditorSceneModule.ChangeDeck>(m => deck = m);

            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch(), MVStateModule.State.DeckEditor);

            var deckModule = GameSystem.FindModule<DeckModule>();
            var starterDeck = deckModule.CurrentDeckInfo;
            Assert.Equal(starterDeck.Cards.Select(card => card.CardName), deck.CardElemList.Select(element => element.CardData.name));

            // The deck list's "new deck": an empty deck with the starter deck's leader becomes the
            // current one.
            new DeckSelectDropdownPopup.CreateNewDeck().Dispatch();
            Wait(() => deckModule.CurrentDeckIndex == 1 && deck.CardElemList.All(element => element == null));
            Assert.Equal(starterDeck.LeaderCard, deckModule.CurrentDeckInfo.LeaderCard);

            // A card dropped from the binder on the deck's fourth slot.
            var wasp = binder.CardElementList.Single(element => element.CardData.name == "WaspJanetVanDyne");
            new DeckEditorMessage.AddToDeck { SlotIndex = 3, CardIndex = wasp.Index }.Dispatch();
            Wait(() => deckModule.CurrentDeckInfo.Cards[3].CardName == "WaspJanetVanDyne");
            Assert.Equal(new[] { "", "", "", "WaspJanetVanDyne", "", "", "", "", "", "", "", "" }, deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));
            Assert.Equal("WaspJanetVanDyne", (string)User.Document.Read("deck", "1")["cardNames"][3]);

            // The starter deck's code, applied to the new deck.
            var code = DeckCodeHelper.Encode(starterDeck.Cards.Select(card => DB.CardDataRepository.GetCardData(card.CardName)).ToList());
            new DeckEditorMessage.AddDeckByDeckCode { CardIDList = DeckCodeHelper.Decode(code) }.Dispatch();
            Wait(() => deckModule.CurrentDeckInfo.Cards[0].CardName == starterDeck.Cards[0].CardName);
            Assert.Equal(starterDeck.Cards.Select(card => card.CardName), deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));
            Assert.Equal(code, DeckCodeHelper.Encode(deckModule.CurrentDeckInfo.Cards.Select(card => DB.CardDataRepository.GetCardData(card.CardName)).ToList()));
        }
    }
}
