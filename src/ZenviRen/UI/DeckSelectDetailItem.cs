/*
 * Shows one deck as a row in a scrolling deck list and turns its buttons into messages. SetData
 * receives a DeckSelectDetailData from the scroll view, fills in the leader card, name, HP and
 * card slots, and decides which buttons can be pressed. The click handlers then read that stored
 * data to dispatch select, delete, copy or open-popup messages, so SetData must run before any
 * click. The nested message classes carry the deck's index to whoever handles them.
 */
namespace ZenviRen.UI
{
    using System;
    using System.Collections.Generic;
    using static ZenviRen.Data.DB;
    using ZenviRen.DeckEditor;
    using ZenviRen.Sound;
    using ZenviRen.UI.Modal;
    using ZenviRen.UI.StateSelector;
    using EvtaRel;
    using EvtaRel.Data;
    using Melvezo;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeckSelectDetailItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;
        [SceneObject("./")]
        private Button button;

        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./Text_DeckName")]
        private Text deckNameText;

        [SceneObject("./Text_LeaderHP")]
        private Text leaderHpText;

        [SceneObject("./Text_LeaderName")]
        private Text leaderNameText;

        [SceneObject("./Button_Delete")]
        private Button deleteDeckButton;

        [SceneObject("./Button_EditDeckName")]
        private Button changeDeckNameButton;

        [SceneObject("./Button_DetailView")]
        private Button detailViewButton;

        [SceneObject("./Button_DuplicateDeck")]
        private Button copyDeckButton;

        [SceneObject("./CardListGroup")]
        private Transform cardListGroup;

        /// <summary>
        /// Card slot views in hierarchy order; deck slot i is drawn by entry i, so there must be at
        /// least as many entries as the deck has slots.
        /// </summary>
        private List<CardView> cardViewList;

        private DeckSelectDetailData data;

        public class SelectDeck : MessageBase
        {
            public int Index;
        }

        public class DeleteDeck : MessageBase
        {
            public readonly int Index;

            public DeleteDeck(int index) => Index = index;
        }

        public class CopyDeck : MessageBase
        {
            public int Index;
            /// <summary>
            /// Receives the row's OnClose action, which DeckSelectDetailPopup fills with its Close
            /// method, so closing is left to whoever handles the message.
            /// </summary>
            public Action OnComplete;
        }

        protected override void Awake()
        {
            base.Awake();

            // The default GetComponentsInChildren overload skips inactive objects, so only card
            // views active at Awake are collected.
            cardViewList = new List<CardView>(cardListGroup.GetComponentsInChildren<CardView>());

            button.onClick.AddListener(OnClickSelectButton);
            deleteDeckButton.onClick.AddListener(OnClickDeleteButton);
            changeDeckNameButton.onClick.AddListener(OnClickChangeDeckNameButton);
            detailViewButton.onClick.AddListener(OnClickDetailViewButton);
            copyDeckButton.onClick.AddListener(OnClickCopyDeck);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // The scroll view must pass a DeckSelectDetailData; any other type leaves data null
            // and the lines below throw.
            data = scrollData as DeckSelectDetailData;

            // Two separate states are set on the same selector: selected or normal by whether this
            // is the current deck, and complete or incomplete by DeckValidHelper for the Default
            // deck type.
            selector.Set(data.IsCurrent ? "Selected" : "Normal");
            selector.Set(DeckValidHelper.IsValid(data.DeckInfo.Cards, DeckType.Default) ? "Status_Complete" : "Status_Incomplete");

            var deckPower = new DeckModule.GetLeaderHp(data.DeckInfo.LeaderCard, 0, DeckType.Default);
            // Query fills HP, so it must run before leaderHpText reads deckPower.HP below.
            deckPower.Query();

            var cardData = CardDataRepository.GetCardData(data.DeckInfo.LeaderCard);
            cardView.Set(cardData, 1, 0);

            deckNameText.text = data.DeckInfo.GetDisplayName();
            leaderHpText.text = deckPower.HP.ToString();
            leaderNameText.text = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);

            var cardCount = 0;

            // Slots with an empty card name are hidden, and filled ones show their card at its
            // stored level and are counted; slots [A, empty, B] show views 0 and 2, hide view 1
            // and leave cardCount at 2.
            for (var i = 0; i < data.DeckInfo.Cards.Count; i++)
            {
                var deckCardInfo = data.DeckInfo.Cards[i];

                if (deckCardInfo.CardName.IsNullOrEmpty())
                {
                    cardViewList[i].SetActive(false);
                }
                else
                {
                    cardViewList[i].SetActive(true);
                    cardViewList[i].Set(CardDataRepository.GetCardData(deckCardInfo.CardName), deckCardInfo.Level, 0);

                    cardCount += 1;
                }
            }

            // The current deck can't be picked again, and a deck with no filled slot can't be
            // viewed in detail or copied.
            button.interactable = !data.IsCurrent;
            detailViewButton.interactable = cardCount > 0;
            copyDeckButton.interactable = cardCount > 0;
        }

        private void OnClickSelectButton()
        {
            new SelectDeck { Index = data.Index }.Dispatch();
            data.OnClose?.Invoke();
            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }

        private void OnClickDeleteButton()
        {
            var openMessage = new ModalModule.OpenDialogueMessage();
            openMessage.Description = LocalizationDataRepository.TranslateText("Text/DeckEditor/NEW/AskBeforeDeletingDeck");
            openMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            openMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
            // DeleteDeck is sent only when the dialog is confirmed; cancelling sends nothing,
            // though the click sound plays at once.
            openMessage.OnConfirmAction = () =>
            {
                new DeleteDeck(data.Index).Dispatch();
            };

            openMessage.Dispatch();

            SoundModule.PlayUISound(UISound.Click, deleteDeckButton.gameObject);
        }

        private void OnClickChangeDeckNameButton()
        {
            var changeName = new ModalModule.OpenChangeDeckNamePopup();
            changeName.Index = data.Index;
            // The popup starts from the display name; the row itself is refreshed when
            // DeckSelectDetailPopup receives a ChangeDeckName message for this index.
            changeName.DeckName = data.DeckInfo.GetDisplayName();
            changeName.Dispatch();

            SoundModule.PlayUISound(UISound.Click, changeDeckNameButton.gameObject);
        }

        private void OnClickDetailViewButton()
        {
            var deckDetailView = new ModalModule.OpenDeckDetailViewPopup();
            deckDetailView.DeckInfo = data.DeckInfo;
            deckDetailView.Dispatch();

            SoundModule.PlayUISound(UISound.Click, detailViewButton.gameObject);
        }

        private void OnClickCopyDeck()
        {
            // Unlike selecting, the list is not closed here; OnClose travels in the message as
            // OnComplete instead.
            new CopyDeck { Index = data.Index, OnComplete = data.OnClose }.Dispatch();

            SoundModule.PlayUISound(UISound.Click, detailViewButton.gameObject);
        }
    }
}
