using System.Linq;
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.UI.HomeMenu;
using ZenviRen.UI.Modal;
using static MVUIInputModule;

namespace ZenviRen
{
    /// <summary>
    /// The home screen, state MainMenu: the map's buttons lead to the game's modes, states and
    /// popups, and the challenge and ranked buttons show their seasons. Registered only while the
    /// main menu is current.
    /// </summary>
    public class MainMenuModule : Module
    {
        public class ReceiveChallengeReward : MessageBase { }
        public class ReceiveRankingArenaReward : MessageBase { }

        [SceneObject("HomeMenuMap")]
        HomeMenuMap homeMenuMap;

        [Injection]
        ChallengeModule challengeModule;
        [Injection]
        AttendanceCheckModule attendanceCheckModule;
        [Injection]
        DeckModule deckModule;
        [Injection]
        CardRenewalModule cardRenewalModule;
        [Injection]
        TutorialModule tutorialModule;
        [Injection]
        RankingArenaModule rankingArenaModule;
        [Injection]
        MailModule mailModule;
        [Injection]
        SELRINOR.Network.ServerDataModule serverData;

        public override void OnRegistered()
        {
            homeMenuMap.Init();

            new ReddotMessage.InitIndicatorMessage().Dispatch();
            new AttendanceCheckModule.AutoRewardCall().Dispatch();

            // The card renewal's notice, once a login, while the renewal is open; as the
            // attendance popup, it waits for the main menu's guide.
            if (tutorialModule.AttendanceCheckEnabled && !cardRenewalModule.IsNoticeShown && cardRenewalModule.IsValidTime(false))
            {
                cardRenewalModule.IsNoticeShown = true;
                cardRenewalModule.OpenDecomposeNoticePopup();
            }

            challengeModule.ReadSeasonInfo((season, schedule) =>
            {
                challengeModule.ReadRewardInfo((isAvailable, rank, record) =>
                {
                    homeMenuMap.InitChallenge(season, schedule, isAvailable);
                });
            });

            // The ranked button shows the ranking arena's season, or the reward of an ended one
            // that the server has mailed.
            rankingArenaModule.ReadSeasonInfo(result => mailModule.Sync(() =>
                homeMenuMap.InitRankingArena(result.lastSeason, result.schedule, RankingArenaReward() != null, rankingArenaModule.IsLastTier())));
        }

        [Handler]
        void OnHandle(ReceiveChallengeReward msg)
        {
            challengeModule.ReceiveReward(() => homeMenuMap.SetReceivedChallengeReward());
        }

        /// <summary>
        /// The ranking arena's season reward: the popup shows the mail's rewards with the ended
        /// season's tier, rank and score (the mail's args).
        /// </summary>
        [Handler]
        void OnHandle(ReceiveRankingArenaReward msg)
        {
            var args = RankingArenaReward().args;
            new ModalModule.OpenRankingArenaRewardsPopup
            {
                PopupData = new RankingArenaRewardsPopup.PopupData
                {
                    DuelType = EvtaRel.Duel.DuelType.RankingPVP,
                    // The popup names the season before the one given.
                    Season = args[0].ToInt() + 1,
                    UserName = serverData.UserName,
                    Leader = deckModule.CurrentDeckInfo.LeaderCard,
                    TierData = Data.DB.CompetitiveArenaDataRepository.Find(args[1]),
                    Rank = args[2].ToInt(),
                    Score = args[3].ToInt(),
                }
            }.Dispatch();
            homeMenuMap.SetReceivedRankingArenaReward();
        }

        Protocol.MailRow RankingArenaReward()
        {
            return mailModule.GetMails().FirstOrDefault(x => x.template == MailTemplate.RANKING_PVP_SEASON_REWARD);
        }

        [Handler("GoChallenge")]
        void OnChallenge(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();
        }

        [Handler("GoRankedPvp")]
        void OnRankedPvp(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
        }

        [Handler("GoTrial")]
        void OnTrial(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();
        }

        [Handler("GoSpecialMission")]
        void OnSpecialMission(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToSpecialMission { StageId = null }.Dispatch();
        }

        [Handler("GoInfinityMode")]
        void OnInfinityMode(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToState(MVStateModule.State.Infinity).Dispatch();
        }

        [Handler("GoLaboratory")]
        void OnLaboratory(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToState(MVStateModule.State.Laboratory).Dispatch();
        }

        [Handler("Mission/Play Campaign")]
        void OnCampaign(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToWorldmap().Dispatch();
        }

        [Handler("EventMode/Show")]
        void OnEventMode(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToEventMode { StageGroupId = null, IsDailyEvent = true }.Dispatch();
        }

        /// <summary>
        /// The event portal on the events the server announces, as news cards.
        /// </summary>
        [Handler("EventNews/Show")]
        void OnEventNews(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new MVStateModule.SwitchToEventMode { StageGroupId = null, IsDailyEvent = false }.Dispatch();
        }

        /// <summary>
        /// The deck is picked first; the match is then looked for with it.
        /// </summary>
        [Handler("GoRandomPvp")]
        void OnRandomPvp(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);

            var unlockQuery = new UnlockMessage.IsAvailableProgressQuery("Matching", true);
            if (unlockQuery.Query() && !unlockQuery.IsAvailable)
            {
                return;
            }

            new ModalModule.OpenDeckSelectPopup()
            {
                OnClickSelect = () =>
                {
                    deckModule.ScriptedDeckInfo = deckModule.CurrentDeckInfo;
                    new MVStateModule.SwitchToMatching(EvtaRel.Duel.DuelType.RandomPVP).Dispatch();
                }
            }.Dispatch();
        }

        [Handler("AttendanceCheck/Show")]
        void OnAttendanceCheck(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            attendanceCheckModule.OpenAttendanceCheckPopup();
        }

        /// <summary>
        /// The friends popup is a step of the main menu's history: come back to the main menu with
        /// it open and it opens again; closing it pops the step.
        /// </summary>
        [Handler("Friends/Show")]
        void OnFriends(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            System.Action open = () => new ModalModule.OpenFriendPopup().Dispatch();
            new MVStateModule.AddHistory { Name = "Friend", Action = open }.Dispatch();
            open();
        }

        [Handler("MailBox/Show")]
        void OnMailBox(MVUIClick msg)
        {
            SoundModule.PlayUISound(UISound.Click);
            new ModalModule.OpenMailBoxPopup().Dispatch();
        }
    }
}
