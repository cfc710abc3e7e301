/*
 * Drives the infinity-mode lobby screen: deck choice, run start, the ticket and free-play display,
 * and the player's own ranking. Button clicks become dispatched messages, and the InitializeDeck,
 * UpdateCurrentDeck and InitializeRank handlers fill the view. InitializeDeck decides whether the
 * deck is picked from a dropdown or edited, and records that choice for the deck detail popup.
 * Both deck handlers end in SelectDeck, which updates the button label and informs the leader and
 * card-list views.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using static ZenviRen.DeckModule;
using ZenviRen.Protocol;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeSceneUI : MVUIPartBehaviour
    {
        [SceneObject("./Button_DeckSelect/Text")]
        private Text deckSelectButtonText;
        [SceneObject("./Button_DeckSelect")]
        private Button deckSelectButton;
        [SceneObject("./Button_DeckEdit")]
        private Button deckEditButton;
        [SceneObject("./Button_DeckDetailView")]
        private Button deckDetailViewButton;
        [SceneObject("./StartButton")]
        private Button startButton;

        [SceneObject("./Text_RemainCount")]
        private Text remainCountText;
        [SceneObject("./CostText")]
        private Text costText;
        [SceneObject("./Text_NoRecode")]
        private Text noRecoreText;
        [SceneObject("./Text_RankNumber")]
        private Text myRankNumberText;
        [SceneObject("./Text_BestRecordNumber")]
        private Text bestRecordNumberText;
        [SceneObject("./Text_TotalTurnNumber")]
        private Text totalTurnNumberText;


        /// <summary>
        /// Set by InitializeDeck and read by PopupDeckDetailView; it stays false until the first
        /// InitializeDeck arrives.
        /// </summary>
        private bool useSelectButton;
        
        protected override void Awake()
        {
            base.Awake();
            deckSelectButton.onClick.AddListener(PopupDeckSelectDropDown);
            deckEditButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, deckEditButton.gameObject);
                new GoDeckEditor().Dispatch();
            });
            deckDetailViewButton.onClick.AddListener(PopupDeckDetailView);
            startButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                new StartDuel().Dispatch();
            });
        }

        [Handler]
        private void Handler(InitializeDeck msg)
        {
            useSelectButton = msg.UseSelectButton;

            // Exactly one of the select and edit buttons is visible.
            deckSelectButton.SetActive(useSelectButton);
            deckEditButton.SetActive(!useSelectButton);
            
            // The cost text is filled, for example "1 / 3" with three tickets, but hidden right
            // away.
            costText.CheckDefaultFont().text = $"1 / {msg.TicketCount}";
            costText.SetActive(false);

            remainCountText.CheckDefaultFont().text = msg.freePlay ? "1 / 1" : "0 / 1";
            SelectDeck(msg.DeckInfo);
        }
        
        [Handler]
        private void Handler(UpdateCurrentDeck msg)
        {
            SelectDeck(msg.DeckInfo);
        }

        private void SelectDeck(DeckInfo deckInfo)
        {
            deckSelectButtonText.text = DeckInfoEx.GetDisplayName(deckInfo);

            // The leader lookup uses the deck's LeaderCard id, and the leader view gets the card's
            // current alias key as its name.
            var leaderCardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);
            new ZenviRen.UI.DeckLeader.InitDeckLeader()
            {
                LeaderName = leaderCardData.currentAliasKey, 
                LeaderCardData = leaderCardData
            }.Dispatch();
            
            new ZenviRen.UI.ArenaPreparation.DeckCardList.InitDeckCardList()
            {
                CardInfos = deckInfo.Cards
            }.Dispatch();
        }

        [Handler]
        private void Handler(InitializeRank msg)
        {
            // No rank data means no recorded run: only the no-record text is shown, and the rank
            // fields keep their previous values.
            if (msg.MyRankData == null)
            {
                noRecoreText.SetActive(true);
                MyRankGroup.SetActive(false);
                return;
            }
            
            noRecoreText.SetActive(false);
            MyRankGroup.SetActive(true);

            myRankNumberText.text = msg.MyRankData.rank.ToString();

            // The ranked floor is a stage id, so it is mapped to the stage's display Number for
            // the best-record text.
            var floorData = InfinityModeDataRepository.GetStageData(msg.MyRankData.floor);
            bestRecordNumberText.text = floorData.Number.ToString();
            totalTurnNumberText.text = msg.MyRankData.totalTurn.ToString();
        }

        private void PopupDeckSelectDropDown()
        {
            SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
            new Modal.ModalModule.OpenDeckSelectDropdownPopup
            {
                // The dropdown is placed using the button's screen position, found through
                // Camera.main, and the button's RectTransform size.
                startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position), 
                Rect = (deckSelectButton.transform as RectTransform).rect
            }.Dispatch();
        }
        
        private void PopupDeckDetailView()
        {
            SoundModule.PlayUISound(UISound.Click, deckDetailViewButton.gameObject);
            new Modal.ModalModule.OpenDeckDetailViewPopup()
            {
                // The detail popup allows deck switching only in the mode where the select button
                // is shown.
                DeckSelectable = useSelectButton
            }.Dispatch();
        }
        
        /// <summary>
        /// Messages this view dispatches or handles; the handlers above read their fields.
        /// </summary>
        public class StartDuel : MessageBase { }

        public class InitializeDeck : MessageBase
        {
            public bool UseSelectButton;
            public DeckInfo DeckInfo;
            public bool freePlay;
            public int TicketCount;
        }
        
        public class InitializeRank : MessageBase
        {
            public InfinityRanker MyRankData;
        }
        
        public class GoDeckEditor : MessageBase{ }
    }
}
