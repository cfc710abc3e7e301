/*
 * Popup that shows a deck's leader and cards when a Show message arrives. Awake wires the
 * background and the confirm button to Close, caches the CardViews under the deck root and hides
 * the popup. The handler opens the popup and fills the title, the description and the card views
 * from the message's DeckInfo.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using Melvezo;
    using UnityEngine;

    public class DeckInfoPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./LeaderTitleText")]
        private UnityEngine.UI.Text leaderNameText;

        [SceneObject("./DescriptionText")]
        private UnityEngine.UI.Text descriptionText;

        [SceneObject("./DeckCardList")]
        private Transform deckRoot;

        [SceneObject("./ConfirmButton")]
        private UnityEngine.UI.Button confirmButton;

        private List<CardView> cardList;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);
            this.confirmButton.onClick.AddListener(Close);

            cardList = new List<CardView>(deckRoot.GetComponentsInChildren<CardView>());

            this.gameObject.SetActive(false);
        }

        [Handler]
        private void ShowPopup(Show msg)
        {
            this.Open();

            EvtaRel.DeckInfo info = msg.DeckInfo;

            EvtaRel.Data.CardData cardData = Data.DB.CardDataRepository.GetCardData(info.LeaderCard);
            string leaderAliasKey = cardData.currentAliasKey;

            var leaderData = Data.DB.LeaderDataRepository.Find(info.LeaderCard);
            leaderNameText.SetTextTranslator(leaderAliasKey);

            // The leader's trigger values become format arguments of the description key.
            string[] values = Data.DB.LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();

            descriptionText.SetTextTranslator(leaderData.DescKey, values);

            // Views are filled by position up to info.Cards.Count, which must not exceed the
            // number of cached views; views past that count keep what they showed before.
            for (int i = 0; i < info.Cards.Count; i++)
            {
                var card = Data.DB.CardDataRepository.GetCardData(info.Cards[i].CardName);
                cardList[i].Set(card, info.Cards[i].Level);
            }
        }

        public class Show : MessageBase
        {
            public EvtaRel.DeckInfo DeckInfo;
        }
    }
}
