/*
 * Lists the cards of a deck used in a duel, with a translated title that includes the player's
 * name and a button that switches to the deck editor state. Awake collects the card views under
 * deckRoot once, and Initialize fills them in order from the deck's card list.
 */
using System.Collections.Generic;
using Melvezo;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeulResult
{
    public class UsedDeckListUI : MVUIPartBehaviour
    {
        //---- Member Scene Objects ---- //
        [SceneObject("./TitleText")]
        private Text titleText = null;

        [SceneObject("./DeckEditorButton")]
        private Button goDeckEditorButton = null;

        [SceneObject("./deckRoot")]
        private Transform deckRoot = null;

        public bool Interactable
        {
            get => goDeckEditorButton.interactable;
            set => goDeckEditorButton.interactable = value;
        }

        private List<CardView> cardList = null;

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();
            // Switches the app to the DeckEditor state through a dispatched state message.
            goDeckEditorButton.onClick.AddListener(() => 
            {
                new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
            });

            // The set of card views is fixed here. Initialize fills exactly this many slots and
            // never creates or removes any.
            cardList = new List<CardView>(deckRoot.GetComponentsInChildren<CardView>());

            gameObject.SetActive(false);
        }


        public void Initialize(string userName, DeckInfo deckInfo)
        {
            gameObject.SetActive(true);

            // The user name is passed as an argument to the translated "UsedCard" text.
            titleText.SetTextTranslator("Text/DuelResult/UsedCard", userName);

            // The loop runs over the views, not over the deck, so deckInfo.Cards must have at
            // least as many entries as there are card views.
            for(int i = 0; i < cardList.Count; i++)
            {
                // Card i of the deck goes into view i, with the card data looked up by name and
                // shown at the level stored in the deck.
                var cardData = CardDataRepository.GetCardData(deckInfo.Cards[i].CardName);
                {
                    var level = deckInfo.Cards[i].Level;
                    cardList[i].Set(cardData, level, 0);
                }
            }
        }
    }
}
