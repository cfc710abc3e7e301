/*
 * Shows a pre-duel stage popup and starts the chosen stage. Each of the four Init methods
 * (campaign, special mission, event mode, operation) shows or hides a different set of buttons and
 * sets duelType and stageData. Each then picks a background, fills the stage texts, shows the
 * opponent leader, rebuilds the reward slots, loads the current deck and attaches that mode's
 * start and close actions. stageData is shared with GetStageLeaderName, the reward lookup and the
 * stage ID query. Deck changes arrive through the UpdateCurrentDeck handler, which redraws the
 * deck and saves it as the recent deck for duelType. Speech bubbles are queued in a DOTween
 * sequence that ClearSpeechBubble kills on close.
 */
namespace ZenviRen.UI
{
    using ZenviRen.UI.Modal;
    using EvtaRel;
    using EvtaRel.Duel;
    using Melvezo;
    using DG.Tweening;
    using IxmeZa;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Linq;
    using ZenviRen.Localization;
    using EvtaRel.Data;
    using ZenviRen.Sound;
    using ZenviRen.DuelScene;
    using Data; 
    using static ZenviRen.Data.DB;
    using Protocol;
    using RewardData = ZenviRen.Data.RewardData;
    using ZenviRen.AssetBundle;
    using ZenviRen.Cutscene;
    using ZenviRen.Presentation;

    internal partial class StageStartPopup : BasePopup
    {
        /// <summary>
        /// Read only by the campaign close action, which cancels the stage through it.
        /// </summary>
        [Melvezo.Injection]
        private StoryModule storyModule;

        /// <summary>
        /// InitializeDeck asks this module for the current deck, and SetDeck writes the chosen deck
        /// and index back into it.
        /// </summary>
        [Melvezo.Injection]
        private DeckModule deckModule;

        /// <summary>
        /// InitFrameBackground uses this to show the bottom main menu and hide it again.
        /// </summary>
        [Melvezo.Injection]
        MainUIModule mainUIModule;

        /// <summary>
        /// Set to "Deck" or "NoDeck" to switch the popup between the layout with the deck section
        /// and the one without it.
        /// </summary>
        [SceneObject("./")]
        private StatusSelector frameSelector;
        [SceneObject("./Background")]
        private Image background;
        /// <summary>
        /// illustBG and illustBG_Resizeable point at the same object: the first gets the sprite,
        /// the second gets its offset and scale.
        /// </summary>
        [SceneObject("./IllustBG")]
        private Image illustBG;
        [SceneObject("./IllustBG")]
        private ResizableImage illustBG_Resizeable;
        [SceneObject("./Frame")]
        private RectTransform frame;
        /// <summary>
        /// InitFrameBackground recomputes the height of this image each time a mode is set up.
        /// </summary>
        [SceneObject("./Frame/Image")]
        private RectTransform frameBG;
        /// <summary>
        /// Its height is -110 when the bottom menu shows and 0 when it doesn't, so it stays in step
        /// with frameBG.
        /// </summary>
        [SceneObject("./Block")]
        private RectTransform block;

        [SceneObject("./Stage_Number")]
        private Text numberText;

        [SceneObject("./Stage_Name")]
        private Text nameText;

        [SceneObject("./Stage_Description")]
        private Text descText;

        [SceneObject("./Text_CharacterName")]
        private Text characterNameText;

        [SceneObject("./DifficultyGroup")]
        private StatusSelector difficultySelector;

        /// <summary>
        /// Each goal selector is switched between "Normal" and "Disable" according to whether that
        /// sub-objective's star is earned.
        /// </summary>
        [SceneObject("./DetailGoal_1")]
        private StatusSelector goal1;

        [SceneObject("./DetailGoal_2")]
        private StatusSelector goal2;

        [SceneObject("./DetailGoal_3")]
        private StatusSelector goal3;

        /// <summary>
        /// These Text fields sit on the same objects as goal1 to goal3 and hold the sub-objective
        /// descriptions.
        /// </summary>
        [SceneObject("./DetailGoal_1")]
        private Text goalText1;

        [SceneObject("./DetailGoal_2")]
        private Text goalText2;

        [SceneObject("./DetailGoal_3")]
        private Text goalText3;

        /// <summary>
        /// The player's leader. CreateSpeechBubbleSequence checks whether it is active before it
        /// queues the player's speech.
        /// </summary>
        [SceneObject("./LeaderCharacterMask/CARD_Leader")]
        private CardViewLayout leaderCard;

        [SceneObject("./CharacterMask/CARD_Leader")]
        private CardViewLayout opponentLeaderCard;

        [SceneObject("./OpponentLeaderInfo/Text_CharacterName")]
        private Text opponentLeaderNameText;

        [SceneObject("./OpponentLeaderInfo/Text_HP")]
        private Text opponentLeaderHPText;

        [SceneObject("./OpponentLeaderInfo/Text_Description")]
        private Text opponentLeaderDescText;

        /// <summary>
        /// MakeRewardSlot empties this and fills it again on every setup.
        /// </summary>
        [SceneObject("./RewardList")]
        private Transform rewardListGroup;

        [SceneObject("./Button_DeckSelect/Text")]
        private Text deckSelectButtonText;

        [SceneObject("./Button_DeckSelect")]
        private Button deckSelectButton;

        [SceneObject("./Button_DetailView")]
        private Button detailViewButton;

        [SceneObject("./ConfirmButton")]
        private Button confirmButton;

        [SceneObject("./Button_Back")]
        private Button closeButton;

        /// <summary>
        /// In special mission mode only one of instantButton and instantLockedButton is visible,
        /// chosen by whether all three stars are earned.
        /// </summary>
        [SceneObject("./InstantButton")]
        private Button instantButton;

        [SceneObject("./InstantLockedButton")]
        private Button instantLockedButton;

        [SceneObject("./StartButton")]
        private Button startButton;

        /// <summary>
        /// Set only by the campaign and event mode setups.
        /// </summary>
        private int missionID;

        /// <summary>
        /// The stage whose popup was last set up. It stays null until an Init method runs, and
        /// GetStageLeaderName and the stage ID query both check for that.
        /// </summary>
        private StageDataBase stageData;

        /// <summary>
        /// Key under which SetDeck saves the recent deck. It must be set before InitializeDeck
        /// runs, and every Init method does so.
        /// </summary>
        private DuelType duelType;

        private const int MAX_DECK_COUNT = 5;

        private const int MODE_DECK_INDEX = 5;

        private const int RECENT_DECK_INDEX = 6;

        /// <summary>
        /// True only while InitializeDeck runs, so the first deck shown doesn't play the leader
        /// voice. Later deck changes do play it.
        /// </summary>
        private bool muteSound;

        /// <summary>
        /// Holds the delayed speech bubble steps so that ClearSpeechBubble can kill them before
        /// they fire.
        /// </summary>
        private Sequence speechBubbleSequence;

        public StageStartPopup()
        {
            // Created here so ClearSpeechBubble can run safely even before any setup has added a
            // bubble.
            speechBubbleInstanceList = new List<GameObject>();
        }

        protected override void Awake()
        {
            base.Awake();

            // The child groups are switched on once here. The popup object itself is then hidden
            // until an Init method activates it.
            deckListGroup.SetActive(true);
            rewardListGroup.gameObject.SetActive(true);

            gameObject.SetActive(false);
            // Hidden by default. Only InitForMission shows it, when stars are missing.
            instantLockedButton.gameObject.SetActive(false);

            // Base close behaviour. Each Init method adds its own close listener on top of this
            // one.
            closeButton.onClick.AddListener(() =>
            {
                ClearSpeechBubble();
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });
            deckSelectButton.onClick.AddListener(() =>
            {
                // The dropdown is anchored at the screen position of the deck button, worked out
                // from its world position through the main camera, and takes the button's rect
                // size.
                Modal.ModalModule.OpenDeckSelectDropdownPopup OpenMessage = new Modal.ModalModule.OpenDeckSelectDropdownPopup();
                OpenMessage.startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position);
                OpenMessage.Rect = (deckSelectButton.transform as RectTransform).rect;
                OpenMessage.Dispatch();

                SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
            });
            detailViewButton.onClick.AddListener(() =>
            {
                new ModalModule.OpenDeckDetailViewPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, detailViewButton.gameObject);
            });

            // In the tutorial, or when the tutorial module asks for it, the back button is hidden
            // and the back key is ignored.
            bool hide = JoinBattleLineModule.IsTutorial ||
                GameSystem.FindModule<TutorialModule>().HideBackButton();
            if (hide)
            {
                closeButton.gameObject.SetActive(false);
                UseBackButton = false;
            }

            // Buttons are switched off in OnClose and back on in OnOpen, so a popup that is
            // closing ignores clicks.
            OnOpen += () =>
            {
                confirmButton.enabled = true;
                startButton.enabled = true;
                instantButton.enabled = true;
                closeButton.enabled = true;

                SoundModule.PlaySoundGroup("UI_Page_Transition");
            };
            OnClose += () =>
            {
                confirmButton.enabled = false;
                startButton.enabled = false;
                instantButton.enabled = false;
                closeButton.enabled = false;

                ClearSpeechBubble();
            };

            // The back key clicks the close button, so it runs every close listener that has been
            // attached, the mode-specific ones included.
            OnBackButton += () =>
            {
                closeButton.onClick.Invoke();
            };
        }

        /// <summary>
        /// Loads the opponent leader's "bg" illustration from the card's tempImage if it has one,
        /// or else from its name. The view-data scale is divided by the resolution factor, so
        /// BackgroundScale 1 with ResolutionScale 2 gives 0.5.
        /// </summary>
        private void SetupIllustBG(string opponentLeaderName)
        {
            CardData card = CardDataRepository.GetCardData(opponentLeaderName);

            string assetName = string.IsNullOrEmpty(card.tempImage) ?
                card.name : card.tempImage;

            CardDataImageResolution resolution;
            Sprite bgSprite = AssetBundleManager.LoadCardAsset<Sprite>(assetName, "bg", out resolution);

            if (bgSprite != null)
            {
                illustBG.sprite = bgSprite;
                CardViewData cardViewData = CardDataRepository.FindCardIllustViewData(opponentLeaderName);
                illustBG_Resizeable.Offset = cardViewData.BackgroundOffset;
                illustBG_Resizeable.Scale = cardViewData.BackgroundScale / resolution.ResolutionScale();
            }
            else
            {
                // With no illustration sprite, both the battlefield background and the
                // illustration stay hidden.
                illustBG.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Campaign setup: only the confirm button shows, and there are no goals. missionID and
        /// stageData come from the campaign stage table.
        /// </summary>
        public void InitForCampaign(int stageID)
        {
            gameObject.SetActive(true);

            confirmButton.gameObject.SetActive(true);
            instantButton.gameObject.SetActive(false);
            startButton.gameObject.SetActive(false);

            goalGroup.gameObject.SetActive(false);

            characterNameGroup.SetActive(false);

            duelType = DuelType.CampaignStage;

            missionID = stageID;

            CampaignStageData mission = CampaignStageDataManager.stageDataTable[missionID];

            stageData = mission;

            int chapterID = CampaignStageDataManager.GetChapterNumByStageID(missionID);

            // When the stage's BattlefieldImage matches a known background entry, that image is
            // shown. Otherwise the opponent leader's illustration is used.
            var textureData = battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);
            background.gameObject.SetActive(textureData != null);
            illustBG.gameObject.SetActive(textureData == null);
            if (textureData != null)
            {
                background.sprite = BundleResources.Load<Sprite>(textureData.backgroundPath);
            }
            else
            {
                SetupIllustBG(mission.OpponentLeader);
            }

            // Chapter and stage number joined by a dash: chapter 2, stage 5 shows "2-5".
            numberText.CheckDefaultFont().text = chapterID + "-" + mission.Number.ToString();
            nameText.SetTextTranslator(mission.TitleKey);
            // Each text is hidden when its translated key comes out empty.
            nameText.SetActive(!nameText.text.IsNullOrEmpty());
            descText.SetTextTranslator(mission.CommentKey);
            descText.SetActive(!descText.text.IsNullOrEmpty());
            difficultySelector.Set("None");

            SetOpponentLeader(mission.OpponentDeck.LeaderCard, mission.OpponentLife, false);

            // The count is read before the loop, and child 0 is removed each time.
            // DestroyImmediate detaches the child at once, so the next child moves to index 0.
            int cnt = rewardListGroup.gameObject.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                DestroyImmediate(rewardListGroup.gameObject.transform.GetChild(0).gameObject);
            }

            MakeRewardSlot(mission);

            // Stages up to and including the tutorial campaign ID get the layout with no deck
            // section and a centred confirm button. They keep the bottom menu hidden and skip deck
            // loading.
            if (stageID <= JoinBattleLineModule.TUTORIAL_CAMPAIGN_ID)
            {
                frameSelector.Set("NoDeck");
                (confirmButton.transform as RectTransform).anchoredPosition = Vector2.zero;
                InitFrameBackground(false);
            }
            else
            {
                frameSelector.Set("Deck");
                InitializeDeck();
                InitFrameBackground(true);
            }

            // The sequence is kept in the field so that close, confirm or back can kill any speech
            // still pending.
            speechBubbleSequence = CreateSpeechBubbleSequence(mission);

            // Old listeners are removed first, so setting up the popup again doesn't stack several
            // start actions.
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                // Bubbles are cleared, the start is reported, the popup closes and the
                // presentation interrupt ends. If a recent deck was saved, it then replaces the
                // player's deck before StartDuel.
                ClearSpeechBubble();
                SendFunnelCampainStart(stageID);
                Close();
                Presentation.Scheduler.EndInterrupt();
                var module = GameSystem.FindModule<DuelModule>();
                DeckInfo recentDeck = RecentDeckHandler.LoadRecentDeck();
                if (recentDeck != null)
                {
                    module.Duel.UserPlayer.SetNewDeck(module.Duel, recentDeck);
                    var duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
                    // The leader comes from the stage's MyLeader when the stage sets one, and from
                    // the deck's leader otherwise.
                    string leaderName = GetStageLeaderName(recentDeck.LeaderCard);
                    LeaderData leaderData = LeaderDataRepository.Find(leaderName);
                    EvtaRel.Duel.Leader stageLeader = LeaderDataRepository.CreateLogicLeader(leaderName, leaderData.DefaultHp, leaderData.LeaderSkillUsable, null);
                    // HP comes from the stage's MyLife, not from the leader's DefaultHp. MaxHp is
                    // set before the current HP.
                    int hp = stageData.MyLife;
                    module.Duel.UserPlayer.SetNewLeader(stageLeader);
                    module.Duel.UserPlayer.MaxHp = hp;
                    module.Duel.UserPlayer.SetHp(hp);
                    duelSceneMainModule.SetNewLeader();
                }
                module.StartDuel();
                SoundModule.PlayMainDuelPlaylist(mission.PlaylistName);
                SoundModule.PlayUISound(UISound.Click, confirmButton.gameObject);
            });
            // Closing cancels the campaign stage. Both callbacks passed to Cancel go back to the
            // world map with this stage selected.
            closeButton.onClick.AddListener(() =>
            {
                DuelModule module = GameSystem.FindModule<DuelModule>();
                storyModule.Cancel(
                    DuelType.CampaignStage,
                    StageDifficulty.Normal,
                    module.Duel.CreateFinishRecord(),
                    () =>
                    {
                        GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap { InitialStageID = stageID });
                    },
                    () =>
                    {
                        GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap { InitialStageID = stageID });
                    }
                );
            });
        }

        /// <summary>
        /// Only campaign stage IDs 100001 to 100009 have a funnel label, and any other ID reports
        /// nothing.
        /// </summary>
        private void SendFunnelCampainStart(int stageID)
        {
            string funnelInfo = string.Empty;

            switch (stageID)
            {
                case 100001: funnelInfo = "08_1-1_Start"; break;
                case 100002: funnelInfo = "13_1-2_Start"; break;
                case 100003: funnelInfo = "20_1-3_Start"; break;
                case 100004: funnelInfo = "25_1-4_Start"; break;
                case 100005: funnelInfo = "32_1-5 Start"; break;
                case 100006: funnelInfo = "36_1-6_Start"; break;
                case 100007: funnelInfo = "41_1-7_Start"; break;
                case 100008: funnelInfo = "44_1-8_Start"; break;
                case 100009: funnelInfo = "48_1-9_Start"; break;
            }

            if (!funnelInfo.IsNullOrEmpty())
            {
                var message = new ReportFunnelMessage();
                message.FunnelInfo = funnelInfo;
                message.Dispatch();
            }
        }

        /// <summary>
        /// Special mission setup: start and instant-complete buttons replace confirm, and the three
        /// sub-objective goals show. onClose and onConfirm may be null.
        /// </summary>
        public void InitForMission(string titleKey, string descKey, int pageNum, int stageID, int stageNum, string leader, Action onClose, Action onConfirm)
        {
            gameObject.SetActive(true);

            confirmButton.gameObject.SetActive(false);
            instantButton.gameObject.SetActive(true);
            startButton.gameObject.SetActive(true);

            goalGroup.gameObject.SetActive(true);

            characterNameGroup.SetActive(false);
            InitFrameBackground(true);
            
            duelType = DuelType.SpecialMission;

            SpecialMissionData mission = SpecialMissionDataManager.GetMissionDataByID(stageID);

            stageData = mission;

            var textureData = battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);
            background.gameObject.SetActive(textureData != null);
            illustBG.gameObject.SetActive(textureData == null);
            if (textureData != null)
            {
                background.sprite = BundleResources.Load<Sprite>(textureData.backgroundPath);
            }
            else
            {
                SetupIllustBG(mission.OpponentLeader);
            }

            // Shows the mission's chapter number and stage order joined by a dash, for example
            // "3-2".
            numberText.CheckDefaultFont().text = SpecialMissionDataManager.GetChapterNumberByID(stageID) + "-" + SpecialMissionDataManager.GetStageOrderByID(stageID);
            nameText.SetTextTranslator(titleKey);
            nameText.SetActive(!nameText.text.IsNullOrEmpty());
            descText.SetTextTranslator(descKey);
            descText.SetActive(!descText.text.IsNullOrEmpty());
            StageDifficulty difficulty = SpecialMissionDataManager.GetStageDifficultyByID(mission.ID);
            // The selector state is named after the difficulty enum value.
            difficultySelector.Set(difficulty.ToString());

            SetOpponentLeader(mission.OpponentDeck.LeaderCard, mission.OpponentLife, false);

            int cnt = rewardListGroup.gameObject.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                DestroyImmediate(rewardListGroup.gameObject.transform.GetChild(0).gameObject);
            }

            MakeRewardSlot(mission);

            InitializeDeck();

            startButton.onClick.RemoveAllListeners();

            // Runs onConfirm, asks for the mission start with the stage ID, closes, and reports
            // the funnel step for that stage.
            startButton.onClick.AddListener(() =>
            {
                if (onConfirm != null)
                    onConfirm();
                SpecialMissionMessage.RequestSpecialMissionStart message = new SpecialMissionMessage.RequestSpecialMissionStart();
                message.StageID = stageID;
                message.Dispatch();
                Close();

                SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
                SendFunnelMissionStart(stageID);
            });

            instantButton.onClick.RemoveAllListeners();
            // Runs onClose first, then spends one instant-complete ticket on this stage and closes
            // without a duel.
            instantButton.onClick.AddListener(() =>
            {
                if (onClose != null)
                    onClose();

                InstantComplete(stageID);
                Close();

                SoundModule.PlayUISound(UISound.Click, instantButton.gameObject);
            });
            closeButton.onClick.AddListener(() =>
            {
                if (onClose != null)
                    onClose();

                Close();
            });

            // Up to three sub-objectives fill the goal texts in order. Slots beyond the data's
            // length are left blank.
            var subObjectives = SubObjectiveDataRepository.GetDatas(stageID);
            goalText1.CheckDefaultFont().text = subObjectives.Length > 0 ? subObjectives[0].GetText() : string.Empty;
            goalText2.CheckDefaultFont().text = subObjectives.Length > 1 ? subObjectives[1].GetText() : string.Empty;
            goalText3.CheckDefaultFont().text = subObjectives.Length > 2 ? subObjectives[2].GetText() : string.Empty;

            // Counts earned stars. Each set star flag marks its goal "Normal", and each unset flag
            // marks it "Disable".
            int star = 0;

            var storyHistoryModule = GameSystem.FindModule<StoryHistoryModule>();
            StoryHistoryRow storyHistoryRow = storyHistoryModule.GetSubQuestInfo(stageID);

            if (storyHistoryRow.star1)
            {
                goal1.Set("Normal");
                star++;
            }
            else
            {
                goal1.Set("Disable");
            }

            if (storyHistoryRow.star2)
            {
                goal2.Set("Normal");
                star++;
            }
            else
            {
                goal2.Set("Disable");
            }

            if (storyHistoryRow.star3)
            {
                goal3.Set("Normal");
                star++;
            }
            else
            {
                goal3.Set("Disable");
            }

            var ticketQuery = new MoneyModule.GetMoneyQuery("InstantCompleteTicket");
            // The ticket count is 0 when the money query fails.
            int ticketCount = ticketQuery.Query() ? ticketQuery.Money : 0;

            var costText = instantButton.gameObject.FindChild<Text>("Button/CostText");
            // Shows the cost of one ticket against the tickets owned, so with 3 tickets it reads
            // "1 / 3".
            costText.CheckDefaultFont().text = "1 / " + ticketCount;

            // With no tickets the cost turns red, and the instant listener is replaced with a
            // message dialogue, so no ticket is requested.
            if (ticketCount == 0)
            {
                costText.color = Color.red;

                instantButton.onClick.RemoveAllListeners();
                instantButton.onClick.AddListener(() =>
                {
                    if (onClose != null)
                        onClose();

                    Modal.ModalModule.OpenDialogueMessage OpenMessage = new Modal.ModalModule.OpenDialogueMessage();
                    OpenMessage.Description = LocalizationDataRepository.TranslateText("Text/Stage/InstantComplete/Short");
                    OpenMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                    OpenMessage.Dispatch();
                });
            }

            // Instant complete opens only when all three stars are earned. With fewer, the locked
            // button takes its place and only explains why.
            bool cleared = (star == 3);

            if (cleared == false)
            {
                instantButton.gameObject.SetActive(false);
                instantLockedButton.gameObject.SetActive(true);

                var lockedCostText = instantLockedButton.gameObject.FindChild<Text>("Button/CostText");
                lockedCostText.CheckDefaultFont().text = "1 / " + ticketCount;

                instantLockedButton.gameObject.FindChild("Button/Icon_Lock").SetActive(true);

                instantLockedButton.onClick.RemoveAllListeners();
                instantLockedButton.onClick.AddListener(() =>
                {
                    Modal.ModalModule.OpenDialogueMessage OpenMessage = new Modal.ModalModule.OpenDialogueMessage();
                    OpenMessage.Description = LocalizationDataRepository.TranslateText("Text/Stage/InstantComplete/Locked");
                    OpenMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                    OpenMessage.Dispatch();
                });
            }
        }

        /// <summary>
        /// Asks for one ticket to be spent to complete this stage at once.
        /// </summary>
        private void InstantComplete(int stageID)
        {
            SpecialMission.InstantCompleteModule.UseInstantTicket messageCall = new SpecialMission.InstantCompleteModule.UseInstantTicket();
            messageCall.StageID = stageID;
            messageCall.Count = 1;
            messageCall.Dispatch();
        }

        /// <summary>
        /// Only mission IDs 200001 to 200004 have a funnel label.
        /// </summary>
        private void SendFunnelMissionStart(int stageID)
        {
            string funnelInfo = string.Empty;

            switch (stageID)
            {
                case 200001: funnelInfo = "55_SM-1_Start"; break;
                case 200002: funnelInfo = "57_SM2_Start"; break;
                case 200003: funnelInfo = "59_SM3_Start"; break;
                case 200004: funnelInfo = "62_SM4_Start"; break;
            }

            if (!funnelInfo.IsNullOrEmpty())
            {
                var message = new ReportFunnelMessage();
                message.FunnelInfo = funnelInfo;
                message.Dispatch();
            }
        }

        /// <summary>
        /// Event mode setup: the duel type is OriginalStory, and the stage comes from the event
        /// mode repository. useEntranceTicket is passed on unchanged in the start message.
        /// </summary>
        public void InitForEventMode(int stageID, bool useEntranceTicket, Action onClose, Action onConfirm)
        {
            gameObject.SetActive(true);

            confirmButton.gameObject.SetActive(true);
            instantButton.gameObject.SetActive(false);
            startButton.gameObject.SetActive(false);

            goalGroup.gameObject.SetActive(false);

            characterNameGroup.SetActive(false);
            InitFrameBackground(true);

            duelType = DuelType.OriginalStory;

            missionID = stageID;

            stageData = EventModeDataRepository.GetStageData(stageID);

            var textureData = battlefieldBackground.Data.Find(tData => tData.name == stageData.BattlefieldImage);
            background.gameObject.SetActive(textureData != null);
            illustBG.gameObject.SetActive(textureData == null);
            if (textureData != null)
            {
                background.sprite = BundleResources.Load<Sprite>(textureData.backgroundPath);
            }
            else
            {
                SetupIllustBG(stageData.OpponentLeader);
            }

            // Only the stage number is shown, with no chapter prefix.
            numberText.CheckDefaultFont().text = stageData.Number.ToString();
            nameText.SetTextTranslator(stageData.TitleKey);
            nameText.SetActive(!nameText.text.IsNullOrEmpty());
            descText.SetTextTranslator(stageData.CommentKey);
            descText.SetActive(!descText.text.IsNullOrEmpty());
            difficultySelector.Set("None");

            SetOpponentLeader(stageData.OpponentDeck.LeaderCard, stageData.OpponentLife, false);

            int cnt = rewardListGroup.gameObject.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                DestroyImmediate(rewardListGroup.gameObject.transform.GetChild(0).gameObject);
            }

            MakeRewardSlot(stageData);

            InitializeDeck();

            // The "Deck" layout is used when the stage defines no MyDeck, and "NoDeck" when it
            // does.
            if (stageData.MyDeck.IsNullOrEmpty())
                frameSelector.Set("Deck");
            else
                frameSelector.Set("NoDeck");

            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                if (onConfirm != null)
                    onConfirm();
                // The start message carries the stage ID and whether an entrance ticket is being
                // used. It is sent after onConfirm and before the popup closes.
                EventModeSceneModule.StartStage message = new EventModeSceneModule.StartStage();
                message.StageId = stageData.ID;
                message.isUsingEntranceTicket = useEntranceTicket;
                message.Dispatch();
                Close();

                SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
            });
            closeButton.onClick.AddListener(() =>
            {
                if (onClose != null)
                    onClose();

                Close();
            });
        }

        /// <summary>
        /// Operation (Trial) setup: the opponent is found by the mission's UserName, the character
        /// name group replaces the stage title, and the opponent's HP is worked out, not read from
        /// the stage.
        /// </summary>
        public void InitForOperation(int stageID, Action onClose, Action onConfirm)
        {
            gameObject.SetActive(true);

            confirmButton.gameObject.SetActive(true);
            instantButton.gameObject.SetActive(false);
            startButton.gameObject.SetActive(false);

            goalGroup.gameObject.SetActive(false);

            nameText.SetActive(false);
            characterNameGroup.gameObject.SetActive(true);
            InitFrameBackground(true);

            duelType = DuelType.Trial;

            OperationData mission = DB.OperationDataManager.OperationDataTable[stageID];

            stageData = mission;

            var textureData = battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);
            // Falls back to 1000 when the "LeaderHpDefault" constant is missing.
            int hpDefault = CommonConstants.GetOrDefault("LeaderHpDefault",1000);

            int opponentLevel = DB.OperationDataManager.GetOpponentLevel(mission.UserName);

            DeckInfo deckInfo = DB.OperationDataManager.GetDeckInfo(mission.UserName);

            {
                characterNameText.CheckDefaultFont().text = mission.UserName;
                var leaderData = LeaderDataRepository.Find(deckInfo.LeaderCard);
                // Opponent HP comes from the default HP, the opponent's level and the leader's own
                // DefaultHp.
                SetOpponentLeader(deckInfo.LeaderCard, DuelParameterFactory.GetPlayerHp(hpDefault, opponentLevel, leaderData.DefaultHp), false);

                // A voice line is picked for the opponent leader. The speech bubble is scheduled
                // only if that line has script text.
                VoiceHelper.SelectedVoice selected = VoiceHelper.SelectFromVoicePool(deckInfo.LeaderCard);
                string speech = selected == null ? string.Empty :
                    VoiceHelper.GetExactVoiceScript(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);

                if (!speech.IsNullOrEmpty())
                {
                    speechBubbleSequence = DOTween.Sequence();

                    float delay = PresentationDataRepository.Data.Common.TrialSpeechDelay;
                    speechBubbleSequence.AppendIntervalFix(delay);

                    speechBubbleSequence.AppendCallbackFix(() =>
                    {
                        var canvas = gameObject.GetComponentInParent<Canvas>();

                        // PlayVoiceAnywhere returns the voice length. The starting -1 means no
                        // voice.
                        float opponentSpeechLenth = -1.0f;

                        if (selected != null)
                        {
                            opponentSpeechLenth =
                                VoiceHelper.PlayVoiceAnywhere(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);
                        }

                        // The bubble stays at least 1.6 seconds: a 0.9 s voice gives 1.6, and a
                        // 2.5 s voice gives 2.5.
                        opponentSpeechLenth = Mathf.Max(opponentSpeechLenth, 1.6f);
                        var speechBubble = SpeechBubble.PopInstant(canvas, CardViewType.Leader, deckInfo.LeaderCard, speech, opponentLeaderCard.transform, opponentSpeechLenth);

                        speechBubbleInstanceList.Add(speechBubble.gameObject);
                    });
                }
            }

            background.gameObject.SetActive(textureData != null);
            illustBG.gameObject.SetActive(textureData == null);
            if (textureData != null)
            {
                background.sprite = BundleResources.Load<Sprite>(textureData.backgroundPath);
            }
            else
            {
                CardData cardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);

                string bundleName;
                if (!cardData.tempImage.IsNullOrEmpty())
                {
                    bundleName = AssetBundleManager.BundleNameOfCardData(cardData.tempImage);
                }
                else
                {
                    bundleName = AssetBundleManager.BundleNameOfCardData(cardData.name);
                }

                // Leaders whose card bundle name contains "playermale" or "playerfemale" get no
                // illustration background at all.
                if (bundleName.Contains("playermale") ||
                    bundleName.Contains("playerfemale"))
                {
                    illustBG.gameObject.SetActive(false);
                }
                else
                {
                    SetupIllustBG(deckInfo.LeaderCard);
                }
            }
            // MakeRewardSlot empties the reward list itself, so this mode needs no separate
            // clearing loop.
            MakeRewardSlot(mission);
            InitializeDeck();
            difficultySelector.Set("None");
            numberText.CheckDefaultFont().text = mission.Number.ToString();

            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                if (onConfirm != null)
                    onConfirm();
                // Pending speech is cleared before the duel is requested, so no bubble appears
                // once the popup has closed.
                ClearSpeechBubble();
                OperationMessage.StartDuelCall messageCall = new OperationMessage.StartDuelCall();
                messageCall.ID = stageID;
                messageCall.Dispatch();
                Close();

                SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
            });
            closeButton.onClick.AddListener(() =>
            {
                if (onClose != null)
                    onClose();

                Close();
            });
        }

        [Melvezo.Handler]
        private void Handler(DeckModule.UpdateCurrentDeck msg)
        {
            SetDeck(msg.Index, msg.DeckInfo);
        }

        /// <summary>
        /// Makes sure a default-type current deck exists, then shows it with the leader voice
        /// muted.
        /// </summary>
        private void InitializeDeck()
        {
            deckModule.InitCurrentDeck(ZenviRen.DeckEditor.DeckType.Default);
            muteSound = true;
            SetDeck(deckModule.CurrentDeckIndex, deckModule.CurrentDeckInfo);
            muteSound = false;
        }

        /// <summary>
        /// Shows the deck's name, its leader (with the stage override) and a thumbnail for each
        /// card. It then stores the deck in the deck module and saves it as the recent deck for
        /// duelType.
        /// </summary>
        private void SetDeck(int index, DeckInfo deckInfo)
        {
            deckSelectButtonText.text = deckInfo.GetDisplayName();

            string leaderName = GetStageLeaderName(deckInfo.LeaderCard);

            // The leader view is hidden when there is no leader name, but Set is still called with
            // whatever card data that name returns.
            leaderCard.SetActive(!leaderName.IsNullOrEmpty());
            leaderCard.Set(CardDataRepository.GetCardData(leaderName), 1);

            deckListGroup.transform.ClearChildren();

            foreach (CardInfo card in deckInfo.Cards)
            {
                // The compact card prefab is loaded once into csPrefab and reused. Each copy is
                // pinned top-left and scaled to 0.6.
                GameObject obj = UnityEngine.Object.Instantiate(
                    BundleResources.LoadIfNull(ref csPrefab, "Prefabs/UI/Card/CARD_Compact_RT"),
                    deckListGroup.transform);

                obj.name = "CardSprite";
                obj.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                obj.transform.localScale = new Vector3(0.6f, 0.6f, 1);

                CardViewImage cardSprite = obj.GetComponent<CardViewImage>();

                CardData cardData = CardDataRepository.GetCardData(card.CardName);
                cardSprite.Set(cardData, card.Level);
            }

            // The leader voice plays only for deck changes after setup, and only when a voice line
            // is found.
            if (!muteSound)
            {
                VoiceHelper.SelectedVoice selectedVoice = VoiceHelper.SelectFromVoicePool(leaderName);
                if (selectedVoice != null)
                {
                    VoiceHelper.PlayVoiceAnywhere(
                        selectedVoice.LeaderName,
                        selectedVoice.VoiceType,
                        selectedVoice.VoiceIndex);
                }
            }

            // The index is stored after the deck info. The recent deck saved here is what the
            // campaign confirm action loads back.
            deckModule.ScriptedDeckInfo = deckInfo;
            deckModule.CurrentDeckIndex = index;
            RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, duelType);
        }

        /// <summary>
        /// Fills the opponent panel. HP of 99999 or more shows as "????". The description shows
        /// only when isSkill is true and a description key exists, and every call here passes
        /// false.
        /// </summary>
        private void SetOpponentLeader(string leaderName, int hp, bool isSkill)
        {
            LeaderData data = LeaderDataRepository.Find(leaderName);
            CardData card = CardDataRepository.GetCardData(data.Name);
            string nameKey = card.currentAliasKey;
            string descriptionKey = data.DescKey;
            string[] descVAlue = LeaderDataRepository.GetLeaderTriggerValue(data.Name).ToArray();

            opponentLeaderCard.Set(card, 1);
            opponentLeaderNameText.SetTextTranslator(nameKey);
            opponentLeaderHPText.text = hp < 99999 ? hp.ToString() : "????";
            if (!isSkill || descriptionKey.IsNullOrEmpty())
            {
                opponentLeaderDescLine.SetActive(false);
                opponentLeaderDescText.SetActive(false);
            }
            else
            {
                // The translated description is filled with the leader's trigger values, and line
                // breaks become spaces so it stays on one line.
                string desc = string.Format(LocalizationDataRepository.TranslateText(descriptionKey), descVAlue);
                desc = desc.Replace('\n', ' ');
                desc = desc.Replace('\r', ' ');

                opponentLeaderDescText.CheckDefaultFont().text = desc;
            }
        }

        /// <summary>
        /// With the bottom menu, a hidden main menu is shown and re-hidden on close, and the frame
        /// stops 110 units above the bottom. Frame y 200 in a popup 1080 high gives a height of 200
        /// + 540 - 110 = 630.
        /// </summary>
        private void InitFrameBackground(bool viewBottomMenu)
        {
            if (viewBottomMenu == true)
            {
                if (mainUIModule.GetMainMenuState() == MainMenu.State.Hide)
                {
                    mainUIModule.ShowMainMenu(MainMenu.State.Show, false);

                    // The hide step is added only when this call showed the menu, so a menu that
                    // was already visible stays visible after close.
                    OnClose += () =>
                    {
                        mainUIModule.ShowMainMenu(MainMenu.State.Hide, true);
                    };
                }

                frameBG.sizeDelta = frameBG.sizeDelta.OverrideY(frame.localPosition.y + (transform as RectTransform).rect.height * 0.5f - 110.0f);

                block.sizeDelta = block.sizeDelta.OverrideY(-110.0f);
            }
            else
            {
                // Without the bottom menu the frame image fills the popup's full height.
                frameBG.sizeDelta = frameBG.sizeDelta.OverrideY((transform as RectTransform).rect.height);

                block.sizeDelta = block.sizeDelta.OverrideY(0.0f);
            }
        }

        private RewardData GetRewardData(StageDataBase stageData)
        {
            string key = CreateRewardKey(stageData);
            var data = RewardDataRepository.GetRewardData(key);
            return data;
        }

        /// <summary>
        /// A stage that is already cleared uses its repeat-win reward key. Otherwise it uses its
        /// first-win reward key.
        /// </summary>
        private string CreateRewardKey(StageDataBase stageData)
        {
            if (stageData.ClearData.IsCleared())
            {
                return stageData.RepeatWinReward;
            }
            else
            {
                return stageData.FirstWinReward;
            }
        }

        /// <summary>
        /// Adds one slot for each available product in the stage's reward, at 0.8 scale. Clicking a
        /// slot's card opens the card detail popup at that card's level, with upgrade shown.
        /// </summary>
        private void MakeRewardSlot(StageDataBase stageData)
        {
            RewardSlot_V2 prefab = BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2);
            RewardData rewardData = GetRewardData(stageData);

            rewardListGroup.ClearChildren();

            foreach (ProductData data in rewardData.ToAvailableList())
            {
                RewardSlot_V2 rewardSlot = UnityEngine.Object.Instantiate(prefab, rewardListGroup);
                rewardSlot.transform.localScale = (Vector3.one * 0.8f);
                rewardSlot.SetData(data);

                ShowDetailCardPointerHandler cardPointerHandler = rewardSlot.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT");
                cardPointerHandler.OnClick = (cardView) =>
                {
                    CardInfo info = cardView.GetCardInfo();
                    var openCardMessage = new ModalModule.OpenDetailCardPopup();
                    openCardMessage.CardData = CardDataRepository.GetCardData(info.CardName);
                    openCardMessage.Level = info.Level;
                    openCardMessage.SetupUpgrade = true;
                    openCardMessage.Dispatch();
                };
            }
        }

        /// <summary>
        /// The stage's MyLeader wins over the deck's leader when it is set. With no stageData or an
        /// empty MyLeader, the deck's leader is kept.
        /// </summary>
        private string GetStageLeaderName(string deckLeaderName)
        {
            string leaderName = deckLeaderName;
            if (stageData != null && stageData.MyLeader.IsNullOrEmpty() == false)
                leaderName = stageData.MyLeader;
            return leaderName;
        }

        /// <summary>
        /// The sequence is killed only while it is still active, which stops callbacks that haven't
        /// fired. Bubbles already shown are destroyed.
        /// </summary>
        private void ClearSpeechBubble()
        {
            if (speechBubbleSequence != null && speechBubbleSequence.IsActive())
            {
                speechBubbleSequence.Kill();
            }
            speechBubbleSequence = null;
            foreach (GameObject instance in speechBubbleInstanceList)
            {
                Destroy(instance);
            }
            speechBubbleInstanceList.Clear();
        }

        /// <summary>
        /// A cleared stage gets an empty sequence. Otherwise the opponent line comes first, after
        /// its delay, and then a gap. The player line follows only when the player's leader is
        /// visible.
        /// </summary>
        private Sequence CreateSpeechBubbleSequence(StageDataBase stageData)
        {
            Sequence seq = DOTween.Sequence();

            Canvas canvas = gameObject.GetComponentInParent<Canvas>();

            if (stageData.ClearData.IsCleared())
            {
                return seq;
            }

            if (stageData.StartStageOpponentSpeechKey.IsNullOrEmpty() == false)
            {
                // The translated key is used first. If the translation is empty, the raw speech
                // text from the stage data is used.
                string speech = LocalizationDataRepository.TranslateText(stageData.StartStageOpponentSpeechKey);

                if (speech.IsNullOrEmpty())
                    speech = stageData.StartStageOpponentSpeech;

                float opponentSpeechDelay = PresentationDataRepository.Data.Common.CampaignOpponentSpeechDelay;
                seq.AppendIntervalFix(opponentSpeechDelay);

                seq.AppendCallbackFix(() =>
                {
                    var speechBubble = SpeechBubble.PopInstant(canvas, CardViewType.Leader, stageData.OpponentLeader, speech, opponentLeaderCard.transform);

                    speechBubbleInstanceList.Add(speechBubble.gameObject);
                });

                float myToOppSpeechDelay = PresentationDataRepository.Data.Common.CampaignSpeechGap;
                seq.AppendIntervalFix(myToOppSpeechDelay);
            }

            // The player leader view must be active, which rules out stages with no leader name
            // and hidden deck layouts.
            if (leaderCard.gameObject.activeInHierarchy == true &&
                stageData.StartStageMySpeechKey.IsNullOrEmpty() == false)
            {
                string speech = LocalizationDataRepository.TranslateText(stageData.StartStageMySpeechKey);

                if (speech.IsNullOrEmpty())
                    speech = stageData.StartStageMySpeech;

                float mySpeechDelay = PresentationDataRepository.Data.Common.CampaignMySpeechDelay;
                seq.AppendIntervalFix(mySpeechDelay);

                seq.AppendCallbackFix(() =>
                {
                    var speechBubble = SpeechBubble.PopInstant(canvas, CardViewType.Leader, stageData.MyLeader, speech, leaderCard.transform);

                    speechBubbleInstanceList.Add(speechBubble.gameObject);
                });
            }

            return seq;
        }

        /// <summary>
        /// Answers the stage ID query from stageData. It returns false before any setup has run.
        /// </summary>
        [Melvezo.Handler]
        public bool Handler(GetStageIDFromStageStartPopup query)
        {
            if (stageData != null)
            {
                query.StageID = stageData.ID;
                return true;
            }
            else
                return false;
        }
    }
}
