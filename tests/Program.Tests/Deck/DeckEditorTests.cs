using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DeckEditor;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;

namespace Program.Tests.Deck
{
    /// <summary>
    /// Job 17: from the main menu to the deck editor; a new deck is made, a card is put in it and
    /// the deck is saved to the server; DeckModule reads it back. A deck code of the starter deck
    /// fills the new deck with the same cards.
    /// </summary>
    public class DeckEditorTests : IDisposable
    {
        public DeckEditorTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static void Wait(Func<bool> until, int frames = 600)
        {
            for (int i = 0; i < frames && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        [Fact]
        public void ACardPutInANewDeckIsSavedAndADeckCodeGivesTheSameDeck()
        {
            var entered = new List<MVStateModule.State>();
            DeckEditorSceneModule.ChangeBinder binder = null;
            DeckEditorSceneModule.ChangeDeck deck = null;
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            Wait(() => GameSystem.IsInitialized);
            GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => entered.Add(m.State));
            GameSystem.Dispatcher.RegisterHandler<DeckEditorSceneModule.ChangeBinder>(m => binder = m);
            GameSystem.Dispatcher.RegisterHandler<DeckEditorSceneModule.ChangeDeck>(m => deck = m);
            Wait(() => entered.Contains(MVStateModule.State.MainMenu));

            new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
            Wait(() => entered.Contains(MVStateModule.State.DeckEditor));

            var deckModule = GameSystem.FindModule<DeckModule>();
            var serverData = GameSystem.FindModule<ServerDataModule>();
            var user = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress).Users.Single(u => u.Id == serverData.UserId);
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
            Assert.Equal("WaspJanetVanDyne", (string)user.Document.Read("deck", "1")["cardNames"][3]);

            // The starter deck's code, applied to the new deck.
            var code = DeckCodeHelper.Encode(starterDeck.Cards.Select(card => DB.CardDataRepository.GetCardData(card.CardName)).ToList());
            new DeckEditorMessage.AddDeckByDeckCode { CardIDList = DeckCodeHelper.Decode(code) }.Dispatch();
            Wait(() => deckModule.CurrentDeckInfo.Cards[0].CardName == starterDeck.Cards[0].CardName);
            Assert.Equal(starterDeck.Cards.Select(card => card.CardName), deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));
            Assert.Equal(code, DeckCodeHelper.Encode(deckModule.CurrentDeckInfo.Cards.Select(card => DB.CardDataRepository.GetCardData(card.CardName)).ToList()));
        }
    }
}
