/*
 * Shows the current deck's leader, description and cards, and lets the player confirm, cancel or
 * switch decks. Initialize stores the select and cancel callbacks, draws the given deck and opens
 * the popup. An UpdateCurrentDeck message redraws it with the new deck while the popup stays open.
 * The deck button asks for the dropdown popup, while the cancel, background and select paths each
 * run their callback and then close the popup. Each callback runs at most once, because it is
 * cleared after its first call.
 */
namespace ZenviRen.UI
{
    using System;
    using System.Collections.Generic;
    using static ZenviRen.Data.DB;
    using ZenviRen.DeckEditor;
    using static ZenviRen.DeckModule;
    using ZenviRen.Sound;
    using ZenviRen.UI.Modal;
    using EvtaRel;
    using Melvezo;
    using SELRINOR.Network;
    using UnityEngine;
    using UnityEngine.UI;
    using ZenviRen.Localization;

    public class DeckSelectPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Button_DeckSelect/Text")]
        private Text deckSelectButtonText;

        [SceneObject("./Button_DeckSelect")]
        private Button deckSelectButton;

        [SceneObject("./CARD_Leader")]
        private CardViewLayout leaderCard;

        [SceneObject("./DescriptionText")]
        private Text descriptionText;

        [SceneObject("./LeaderTitleText")]
        private Text titleText;

        [SceneObject("./CancelButton")]
        private Button cancelButton;

        [SceneObject("./SelectButton")]
        private Button selectButton;

        [SceneObject("./DeckCardList")]
        private Transform deckRoot;

        /// <summary>
        /// Card images in hierarchy order; SetDeck fills entry i from deck slot i.
        /// </summary>
        private List<CardViewImage> deckCardList;

        /// <summary>
        /// Set by Initialize and cleared after the first call, so repeated clicks only close the
        /// popup.
        /// </summary>
        private Action onClickSelect;
        private Action onClickCancel;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(On_ClosePopup);
            deckSelectButton.onClick.AddListener(OnClickDeckSelectButton);
            cancelButton.onClick.AddListener(OnClickCancelButton);
            selectButton.onClick.AddListener(OnClickSelectButton);

            deckCardList = new List<CardViewImage>(deckRoot.GetComponentsInChildren<CardViewImage>());
        }


        public void Initialize(Action onClickSelect, Action onClickCancel, DeckInfo deckInfo)
        {
            this.onClickSelect = onClickSelect;
            this.onClickCancel = onClickCancel;

            // SetDeck runs before Open, so the popup opens with the deck already drawn.
            SetDeck(deckInfo);

            Open();
        }

        // 덱이 ChangeDeck되었음을 감시
        [Handler]
        private void Handler(DeckModule.UpdateCurrentDeck msg)
        {
            SetDeck(msg.DeckInfo);
        }

        // 덱 정보 UI 갱신
        private void SetDeck(DeckInfo deckInfo)
        {
            deckSelectButtonText.text = deckInfo.GetDisplayName();

            var cardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);
            var cardKey = cardData.currentAliasKey;

            leaderCard.Set(cardData, 1, 0);

            // Only a leader that stands for the player character can show the player's name, which
            // is written directly after CheckDefaultFont rather than through the translator used
            // with the card's alias key.
            if (LeaderDataRepository.IsPlayerCharacterName(cardData.name))
            {
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();

                if (!serverDataModule.UserName.IsNullOrEmpty())
                {
                    // 입력된 이름을 보여줌
                    titleText.CheckDefaultFont().text = serverDataModule.UserName;
                }
                else
                {
                    // 입력전 키 값을 출력해 줌
                    titleText.SetTextTranslator(cardKey);
                }
            }
            else
            {
                titleText.SetTextTranslator(cardKey);
            }

            var leaderData = LeaderDataRepository.Find(deckInfo.LeaderCard);
            // The leader's trigger values become the format arguments of the translated
            // description.
            var triggerValue = LeaderDataRepository.GetLeaderTriggerValue(deckInfo.LeaderCard);
            descriptionText.SetTextTranslator(leaderData.DescKey, triggerValue.ToArray());

            // The loop runs over the card images, not the deck's slots, so the deck must have at
            // least as many slots as there are images.
            for (var i = 0; i < deckCardList.Count; ++i)
            {
                deckCardList[i].Set(
                    CardDataRepository.GetCardData(deckInfo.Cards[i].CardName),
                    deckInfo.Cards[i].Level);
            }
        }

        // 바체경 클릭
        private void On_ClosePopup()
        {
            // A background click counts as a cancel: onClickCancel runs once, and the popup closes
            // with the cancel sound.
            if (onClickCancel != null)
            {
                onClickCancel();
                onClickCancel = null;
            }

            Close();
            SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
        }

        // 덱 선택버튼 클릭
        private void OnClickDeckSelectButton()
        {
            var deleckSeletDropDown = new ModalModule.OpenDeckSelectDropdownPopup();
            // WorldToScreenPoint gives a pixel position with its origin at the bottom-left, and
            // the rect is the button's local rect. These are the terms that the dropdown's
            // GetAdjustedScreenPosition and OffsetY work in.
            deleckSeletDropDown.startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position);
            deleckSeletDropDown.Rect = (deckSelectButton.transform as RectTransform).rect;
            deleckSeletDropDown.Dispatch();

            SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
        }

        // 취소버튼 콜릭
        private void OnClickCancelButton()
        {
            if (onClickCancel != null)
            {
                onClickCancel();
                onClickCancel = null;
            }

            Close();
            SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
        }

        // 선택버튼 클릭
        private void OnClickSelectButton()
        {
            // Only this path plays the Confirm sound; the background and cancel paths play Cancel.
            if (onClickSelect != null)
            {
                onClickSelect();
                onClickSelect = null;
            }

            Close();
            SoundModule.PlayUISound(UISound.Confirm, selectButton.gameObject);
        }
    }
}
