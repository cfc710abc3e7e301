/*
 * Drives the deck panel of the rank standby screen. An InitializeDeck message decides whether the
 * deck is chosen from a dropdown or edited in place, and shows the matching button. InitializeDeck
 * and UpdateCurrentDeck both funnel into SelectDeck, which sets the deck name and re-broadcasts
 * the leader and card list as separate messages. The remaining buttons open popups or dispatch
 * StartDuel or GoDeckEditor.
 */
using static ZenviRen.UI.DeckLeader;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.ArenaPreparation.DeckCardList;
using EvtaRel;
using static ZenviRen.DeckModule;
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.UI;

namespace ZenviRen.UI.Rank
{
    public class RankStandByUI : MVUIPartBehaviour
    {
        public class StartDuel : MessageBase
        {

        }

        public class InitializeDeck : MessageBase
        {
            /// <summary>
            /// When true, the select dropdown button is shown and the edit button is hidden; when
            /// false, the reverse.
            /// </summary>
            public bool UseSelectButton;
            public DeckInfo DeckInfo;
        }

        public class GoDeckEditor : MessageBase
        {

        }

        [SceneObject("./Button_DeckSelect/Text")] private Text deckSelectButtonText;
        [SceneObject("./Button_DeckSelect")] private Button deckSelectButton;
        [SceneObject("./Button_DeckEdit")] private Button deckEditButton;
        [SceneObject("./Button_DeckDetailView")] private Button deckDetailViewButton;

        [SceneObject("./StartButton")] private Button startButton;
        
        /// <summary>
        /// Kept so the detail view popup later opened from this screen knows whether deck selection
        /// is allowed.
        /// </summary>
        private bool useSelectButton;

        protected override void Awake()
        {
            base.Awake();
            deckSelectButton.onClick.AddListener(() =>
            {
                OnClickDeckSelect();
            });

            deckEditButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, deckEditButton.gameObject);
                new GoDeckEditor().Dispatch(null);
            });

            deckDetailViewButton.onClick.AddListener(() =>
            {
                OnClickDeckDetailView();
            });

            startButton.onClick.AddListener(() =>
            {
                // Unlike the other buttons, the start click sound is played without a source
                // object.
                SoundModule.PlayUISound(UISound.Click);
                new StartDuel().Dispatch(null);
            });
        }

        [Handler]
        private void Handler(InitializeDeck msg)
        {
            useSelectButton = msg.UseSelectButton;
            // Exactly one of the two buttons is visible at a time.
            deckSelectButton.SetActive(useSelectButton);
            deckEditButton.SetActive(! useSelectButton);

            SelectDeck(msg.DeckInfo);
        }

        [Handler]
        private void Handler(UpdateCurrentDeck msg)
        {
            // Refreshes the shown deck without changing which buttons are visible.
            SelectDeck(msg.DeckInfo);
        }

        /// <summary>
        /// Updates the name here, then hands leader and card display to whatever handles
        /// InitDeckLeader and InitDeckCardList.
        /// </summary>
        private void SelectDeck(DeckInfo deckInfo)
        {
            // 이름 설정

            deckSelectButtonText.text = deckInfo.GetDisplayName();

            // 리더
            var leaderCardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);
            new InitDeckLeader
            {
                LeaderName = leaderCardData.currentAliasKey,
                LeaderCardData = leaderCardData,
            }.Dispatch();

            // 카드
            new InitDeckCardList
            {
                CardInfos = deckInfo.Cards
            }.Dispatch();
        }

        private void OnClickDeckSelect()
        {
            SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
            new ModalModule.OpenDeckSelectDropdownPopup()
            {
                // The dropdown is anchored at the button's screen position through Camera.main and
                // sized from its RectTransform rect.
                startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position),
                Rect = (deckSelectButton.transform as RectTransform).rect
            }.Dispatch();
        }

        private void OnClickDeckDetailView()
        {
            SoundModule.PlayUISound(UISound.Click, deckDetailViewButton.gameObject);
            // Passes the mode chosen at InitializeDeck on to the detail view.
            new ModalModule.OpenDeckDetailViewPopup { DeckSelectable = useSelectButton }.Dispatch();
        }
    }
}
