using System;
using Melvezo;
using SilvervineServerEngine;
using ZenviRen.DeckEditor;
using ZenviRen.UI.ArenaPreparation;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The arena screen (state ArenaPreparation): the player's record and rank, the ranking lists
    /// of its tabs, the deck to play.
    /// </summary>
    public partial class ChallengeModule
    {
        // The screen's list tabs.
        const int TopRankerTab = 0;
        const int NearRankerTab = 1;
        const int RatingRangeTab = 2;

        /// <summary>
        /// The screen's controller in ArenaPreparationScene.
        /// </summary>
        const string ScreenPath = "Root/Canvas/NotchSupport/ArenaPreparationUI";

        /// <summary>
        /// The arena is entered only while its season runs.
        /// </summary>
        [Handler]
        bool OnHandle(Playable msg)
        {
            if (IsAvailableArena())
                return true;

            if (msg.ShowMessage)
            {
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Challenge/SeasonOverMessage"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                }.Dispatch();
            }
            return false;
        }

        /// <summary>
        /// On entering the screen: the deck, the start button, then the record and rank, then the
        /// first tab (whose RefreshCall fills the list); the near tab only for a ranked player.
        /// </summary>
        [Handler("ArenaPreparation")]
        void OnHandle(MVStateModule.StateSwitchComplete msg)
        {
            GameObjectEx.Find<ChallengeUIController>(ScreenPath);

            deckModule.InitCurrentDeck(DeckType.Default);
            var deck = deckModule.CurrentDeckInfo;
            new ChallengeUIController.InitStartButton { Interactable = deck != null && IsAvailableArena() }.Dispatch();
            if (deck != null)
            {
                new ChallengeUIController.InitializeDeck { DeckInfo = deck }.Dispatch();
            }

            ReadRanking(null, (my, top, near, friends) =>
            {
                var record = ReadMyInfo();
                new ChallengeUIController.InitMyInfo
                {
                    Tier = MyTier ?? (record != null ? record.tier : null),
                    Rank = my != null ? my.rank : 0,
                    TotalUserCount = TotalUserCount,
                    Win = record != null ? record.win : 0,
                    TodayWin = GetWinCount(),
                    Lose = record != null ? record.lose : 0,
                    Concede = record != null ? record.concede : 0,
                    Score = record != null ? record.tierScore : 0,
                    PenaltyResetTime = NextPenaltyReset(),
                }.Dispatch();
                new ChallengeUIController.SetScrollToggleStatus { Index = NearRankerTab, IsEnable = my != null, MuteSound = true }.Dispatch();
                new ChallengeUIController.InitScrollToggleIndex { Index = TopRankerTab }.Dispatch();
            });
        }

        /// <summary>
        /// A tab was chosen: the rating ranges, or the ranking read again (the near tab opens at
        /// the player's row).
        /// </summary>
        [Handler]
        void OnHandle(RefreshCall msg)
        {
            if (msg.CurrentIndex == RatingRangeTab)
            {
                new ChallengeUIController.InitRatingRangeList().Dispatch();
                return;
            }

            var isNear = msg.CurrentIndex == NearRankerTab;
            ReadRanking(null, (my, top, near, friends) =>
            {
                new ChallengeUIController.InitRankerList
                {
                    Ranker = isNear ? near : top,
                    IsNear = isNear,
                    UserName = serverData.UserName,
                }.Dispatch();
            });
        }

        /// <summary>
        /// The penalty resets at 01:00 UTC each day.
        /// </summary>
        static Timestamp NextPenaltyReset()
        {
            var now = DateTime.UtcNow;
            var reset = now.Date.AddHours(1);
            if (reset <= now)
                reset = reset.AddDays(1);
            return Timestamp.FromDateTime(reset, Timezone.UTC);
        }
    }
}
