/*
 * Drives the arena preparation screen. It wires the tab, deck, record and start buttons to
 * outgoing messages. It also handles incoming messages that fill in the player's record, the
 * ranker or rating-range list, the tab states, the start button and the selected deck. The latest
 * InitMyInfo is cached and read later when the rating-range list or the penalty popup opens, so it
 * has to arrive before either of them. A countdown chore, started in Awake and cancelled in
 * OnDestroy, shows the time left until the daily reset once a second.
 */
using UnityEngine.UI;
using Melvezo;
using ZenviRen.UI.Tab;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using ZenviRen.Protocol;
using System.Collections.Generic;
using System.Collections;
using System;
using IxmeZa;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.Localization;
using static ZenviRen.ChallengeModule;
using UnityEngine;
using ZenviRen.UI.DeckEditor;
using SilvervineServerEngine;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ChallengeUIController : MVUIPartBehaviour
    {
        [SceneObject("./TabUI")]
        TabUI tabUI;

        [SceneObject("./Button_DeckSelect/Text")]
        Text deckSelectButtonText;

        [SceneObject("./Button_DeckSelect")]
        Button deckSelectButton;

        [SceneObject("./Button_DeckDetailView")]
        Button deckDetailViewButton;

        [SceneObject("./Button_ViewMyRecord")]
        Button viewRecordButton;

        [SceneObject("./StartBattleButton")]
        Button startBattleButton;

        [SceneObject("./RatingRange_ScrollView/Text_ResetTime")]
        Text resetTimeText;

        [SceneObject("./RatingRange_ScrollView/Text_RemainTime")]
        Text remainTimeText;

        /// <summary>
        /// Holds the last received player info and is null until the first InitMyInfo. The
        /// rating-range handler and OpenPenaltyPopup both read it.
        /// </summary>
        InitMyInfo myInfo;
        /// <summary>
        /// Holds the local time of the next 01:00 UTC reset. It is computed once in Awake and
        /// serves as the countdown target.
        /// </summary>
        DateTime resetDateTime;
        /// <summary>
        /// Handle to the countdown coroutine, kept so OnDestroy can cancel it.
        /// </summary>
        Chore remainTimeChore;

        protected override void Awake()
        {
            base.Awake();

            tabUI.onValueChange.AddListener(OnTabValueChanged);

            deckSelectButton.onClick.AddListener(OpenDeckSelectDropdown);

            deckDetailViewButton.onClick.AddListener(() =>
            {
                new ModalModule.OpenDeckDetailViewPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, deckDetailViewButton.gameObject);
            });

            startBattleButton.onClick.AddListener(() =>
            {
                new StartDuelCall().Dispatch();
                SoundModule.PlayUISound(UISound.Click, startBattleButton.gameObject);
            });

            viewRecordButton.onClick.AddListener(OpenPenaltyPopup);

            // Uses the same next-reset calculation as the penalty popup, but keeps the local
            // result in resetDateTime for the countdown. At 14:37 UTC it gives 01:00 UTC the next
            // day, converted to the device's time zone.
            const int resetHour = 25;
            int remainHour = resetHour - DateTime.UtcNow.Hour;
            resetDateTime = DateTime.UtcNow + TimeSpan.FromHours(remainHour);
            resetDateTime -= TimeSpan.FromMinutes(DateTime.UtcNow.Minute);
            resetDateTime = TimeZone.CurrentTimeZone.ToLocalTime(resetDateTime);
            int hour = resetDateTime.Hour;
            int minute = resetDateTime.Minute;
            var ampm = "AM";
            if (hour > 12)
            {
                hour -= 12;
                ampm = "PM";
            }
            FontManager.CheckDefaultFont(resetTimeText).text = $"{ampm} {hour:00}:{minute:00}";

            remainTimeChore = Chore.Create(RemainTimeChore);
            remainTimeChore.Execute();

            // Input stays blocked until either the initial tab index or the initial deck arrives,
            // because both of those handlers lower this block.
            inputBlock.SetActive(true);

            Debug.Log($"<UI> ----- Start ArenaPreparationUIController -----", this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            remainTimeChore.Cancel();
        }

        [Handler]
        void Handler(InitMyInfo msg)
        {
            myInfo = msg;

            // Unranked players (Rank 0 or less) are shown with the first tier in the table. Only a
            // positive rank uses the tier named in the message and hides the no-record marker.
            AdvancedArenaTierData tierData = AdvancedArenaDataRepository.GetAllTierData().First();

            var isRank = msg.Rank > 0;
            if (isRank)
            {
                tierData = AdvancedArenaDataRepository.GetTierData(msg.Tier);
                noRecode.SetActive(false);
            }
            else
            {
                noRecode.SetActive(true);
            }
            todaysRecordText.SetStringFormatArgs(msg.TodayWin);
            todaysRecordText.ApplyTranslate();
            // The record button works only for ranked players, which matches the tier choice
            // above.
            viewRecordButton.interactable = msg.Rank > 0;

            new MyInfo.InitMyInfo()
            {
                TierDisplayName = tierData.DisplayName,
                TierIcon = tierData.Icon,
                Rank = msg.Rank,
                Win = msg.Win,
                TotalUserCount = msg.TotalUserCount,
                Lose = msg.Lose,
                Concede = msg.Concede,
                Score = msg.Score
            }.Dispatch();
        }

        [Handler]
        void Handler(InitRankerList msg)
        {
            top10Scroll.SetActive(true);
            ratingScroll.SetActive(false);

            List<IScrollItemData> listItem = new List<IScrollItemData>();
            foreach (var arg in msg.Ranker)
            {
                AdvancedArenaTierData td = AdvancedArenaDataRepository.GetTierData(arg.tier);
                // The player's own row is found by comparing user names.
                listItem.Add(new RankerListItem.ItemData()
                {
                    Rank = arg.rank,
                    TierDisplayName = td.DisplayName,
                    TierIcon = td.Icon,
                    Name = arg.userName,
                    Level = arg.userLevel,
                    Win = arg.win,
                    Score = arg.score,
                    DeckInfo = arg.deck,
                    IsMyData = msg.UserName == arg.userName
                });
            }
            // The list opens at the player's own row only when IsNear is set, the name is found
            // and there are more than 8 entries. For example, with 20 entries and the player at
            // index 12 it starts at 12; in every other case it starts at 0.
            var index = msg.Ranker.FindIndex(data => msg.UserName == data.userName);
            var start = 0;
            if (msg.IsNear && index >= 0 && msg.Ranker.Count > 8)
            {
                start = index;
            }
            new RankerList.SetList()
            {
                List = listItem,
                startIndex = start
            }.Dispatch();
        }

        [Handler]
        void Hander(InitRatingRangeList msg)
        {
            // Reads the cached myInfo, so InitMyInfo must have been handled before this message
            // arrives.
            new RatingRangeList.SetMyTier()
            {
                Tier = myInfo.Tier
            }.Dispatch();
            top10Scroll.SetActive(false);
            ratingScroll.SetActive(true);
        }

        [Handler]
        void Handler(SetScrollToggleStatus msg)
        {
            tabUI.SetInteractable(msg.Index, msg.IsEnable);
        }

        [Handler]
        void Handler(InitScrollToggleIndex msg)
        {
            // Selects the tab with useEvent set, then lifts the input block that Awake raised.
            tabUI.SetIndex(msg.Index, useEvent: true);
            inputBlock.SetActive(false);
        }

        [Handler]
        void Handler(InitStartButton msg)
        {
            startBattleButton.interactable = msg.Interactable;
        }

        [Handler]
        void Handler(InitializeDeck msg)
        {
            SelectDeck(msg.DeckInfo);
            inputBlock.SetActive(false);
        }

        [Handler]
        void Handler(DeckModule.UpdateCurrentDeck msg)
        {
            SelectDeck(msg.DeckInfo);
        }

        /// <summary>
        /// Both sides of the comparison use local time, because resetDateTime was converted with
        /// ToLocalTime. Each tick floors the remaining time to whole seconds, so 3 h 5 m 9.8 s
        /// shows as "03:05:09". The loop ends once the reset time is reached and leaves the last
        /// value on screen.
        /// </summary>
        IEnumerator RemainTimeChore()
        {
            DateTime nowDateTimes = DateTime.Now;
            while (resetDateTime > nowDateTimes)
            {
                nowDateTimes = DateTime.Now;

                var remains = resetDateTime - nowDateTimes;
                remains = TimeSpan.FromSeconds(Math.Floor(remains.TotalSeconds));
                FontManager.CheckDefaultFont(remainTimeText).text = remains.ToString();
                yield return WaitFor.Seconds(1);
            }
        }

        /// <summary>
        /// Puts the deck's name on the select button and looks up its leader card. It then sends
        /// the leader to DeckLeader and the cards to DeckCardList.
        /// </summary>
        void SelectDeck(EvtaRel.DeckInfo deckInfo)
        {
            deckSelectButtonText.text = deckInfo.GetDisplayName();

            CardData leaderCard = CardDataRepository.GetCardData(deckInfo.LeaderCard);

            new DeckLeader.InitDeckLeader()
            {
                LeaderName = leaderCard.currentAliasKey,
                LeaderCardData = leaderCard
            }.Dispatch();
            new DeckCardList.InitDeckCardList()
            {
                CardInfos = deckInfo.Cards
            }.Dispatch();
        }

        void PlayLeaderVoice(string leaderName)
        {
            // A voice plays only when the pool returns one; a null result plays nothing.
            var selectedVoice = VoiceHelper.SelectFromVoicePool(leaderName);
            if (selectedVoice != null)
            {
                VoiceHelper.PlayVoiceAnywhere(selectedVoice.LeaderName, selectedVoice.VoiceType, selectedVoice.VoiceIndex);
            }
        }

        /// <summary>
        /// Forwards the newly selected tab index as a RefreshCall.
        /// </summary>
        static void OnTabValueChanged(int index)
        {
            new RefreshCall()
            {
                CurrentIndex = index
            }.Dispatch();
        }

        void OpenDeckSelectDropdown()
        {
            // Gives the dropdown the button's screen position, projected through the main camera,
            // along with the button's rect.
            new ModalModule.OpenDeckSelectDropdownPopup()
            {
                startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position),
                Rect = (deckSelectButton.transform as RectTransform).rect
            }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
        }

        void OpenPenaltyPopup()
        {
            // Starts from the last penalty entry and switches to the entry for today's win count
            // if the table has one. Win counts beyond the table therefore use the last entry.
            AdvancedArenaPaneltyData currentPenaltyData = AdvancedArenaDataRepository.GetAllPenaltyData().Last();
            var win = myInfo.TodayWin;
            if (AdvancedArenaDataRepository.ContainsPenaltyData(win))
            {
                currentPenaltyData = AdvancedArenaDataRepository.GetPenaltyData(win);
            }

            new ChallengePenaltyPopup.Show()
            {
                Tier = myInfo.Tier,
                TodayWin = win,
                PlayerLeaderHPPer = currentPenaltyData.MyLeaderHp,
                OpponentAddDefaultResource = currentPenaltyData.OpponentResource,
                OpponentAddCharacterStatPer = currentPenaltyData.OpponentATKHP,
                WinningBonusPoint = currentPenaltyData.WinningStreakBonus,
                PenaltyResetTime = myInfo.PenaltyResetTime
            }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, viewRecordButton.gameObject);
        }

        /// <summary>
        /// Player record sent to this screen. A Rank above 0 marks a ranked player.
        /// </summary>
        public class InitMyInfo : MessageBase
        {
            public string Tier { get; set; }
            public int Rank { get; set; }
            public int TotalUserCount { get; set; }
            public int Win { get; set; }
            public int TodayWin { get; set; }
            public int Lose { get; set; }
            public int Concede { get; set; }
            public int Score { get; set; }
            public Timestamp PenaltyResetTime { get; set; }
        }

        /// <summary>
        /// IsNear asks the list to open at the player's row, and UserName identifies that row.
        /// </summary>
        public class InitRankerList : MessageBase
        {
            public List<ChallengeUserInfo> Ranker { get; set; }
            public bool IsNear { get; set; }
            public string UserName { get; set; }
        }

        public class InitRatingRangeList : MessageBase
        {
        }

        public class SetScrollToggleStatus : MessageBase
        {
            public int Index;
            public bool IsEnable;
            public bool MuteSound;
        }

        /// <summary>
        /// Sets the initial tab; handling this message also lifts the input block.
        /// </summary>
        public class InitScrollToggleIndex : MessageBase
        {
            public int Index;
        }

        public class InitializeDeck : MessageBase
        {
            public EvtaRel.DeckInfo DeckInfo;
        }

        public class InitStartButton : MessageBase
        {
            public bool Interactable;
        }
    }
}
