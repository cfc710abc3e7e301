/*
 * Sets up the infinity mode screen on registration and starts runs when the player asks.
 * Registration loads progress, prepares the default deck, clears infinity rewards from mail, sends
 * deck, ticket count and free-play flag to the screen, pushes a back entry to the main menu and
 * requests the ranking, whose reply fills both ranking views. Starting picks one of four paths
 * from the stored infinity info: start directly on a first play, reset for free, reset with a
 * ticket, or open a purchase popup when none are left; buying then resets and starts.
 */
using System;
using System.Linq;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;
using UnityEngine;
using Melvezo;
using EvtaRel;
using DB = ZenviRen.Data.DB;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.DuelScene;
using SELRINOR.Network;
using DateTime = System.DateTime;

namespace ZenviRen.UI.InfinityMode
{
    class InfinityModeSceneModule : Module
    {
        [Injection] ServerDataModule serverDataModule;
        [Injection] DeckModule deckModule;
        [Injection] StoryModule storyModule;
        [Injection] MailModule mailModule;
        // The screen's parts.
        [SceneObject("InfinityModeCanvas/InfinityModeSceneUI")] InfinityModeSceneUI infinityModeSceneUI;
        [SceneObject("InfinityModeCanvas/InfinityModeRankingUI")] InfinityModeRankingUI infinityModeRankingUI;
        public InfinityModeSceneModule()
        {
        }

        public override void OnRegistered()
        {
            DB.InfinityModeDataRepository.LoadProgress();
            deckModule.InitCurrentDeck(DeckType.Default);

            bool firstPlay = IsFirstPlay();
            bool freePlay = IsFreePlay();
            mailModule.CleanUpInfinityRewards();

            var sender1 = new InfinityModeSceneUI.InitializeDeck();
            sender1.UseSelectButton = true;
            sender1.DeckInfo = deckModule.CurrentDeckInfo;
            sender1.TicketCount = GetTicketCount();
            // Same as firstPlay || freePlay: a first play shows as free whatever the daily state.
            sender1.freePlay = firstPlay ? true : freePlay;
            sender1.Dispatch(null);

            var senderHistoryBack = new UIHistoryModule.PushHistory();
            senderHistoryBack.Name = "Infinity";
            senderHistoryBack.NameKey = "Text/UIHistory/UIHistoryData/Name/Infinity";
            senderHistoryBack.OnBack = () => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
            senderHistoryBack.Dispatch(null);

            var panelState = new UserProfile.ChangePanelState();
            panelState.State = UserProfile.PanelState.NoShadow;
            panelState.Dispatch(null);

            storyModule.ReadInfinityRanking(InitInfinityModeRanking, null);
        }

        /// <summary>
        /// Fills the screen's own rank from myInfo, and both ranking lists from nearby and top
        /// rankers, each paired with the userCaches entry for its userId.
        /// </summary>
        void InitInfinityModeRanking(Story_ReadInfinityRanking.Ret rank){

            var sender1 = new InfinityModeSceneUI.InitializeRank();
            sender1.MyRankData = rank.myInfo;
            sender1.Dispatch(null);

            var msg3 = new InfinityModeRankingUI.Initialize();
                msg3.MyRankList=rank.nearbyRankers.Select(x=> new InfinityModeRankingScrollData(x, rank.userCaches[x.userId])).ToList();
                msg3.Top100RankList=rank.topRankers.Select(x=> new InfinityModeRankingScrollData(x, rank.userCaches[x.userId])).ToList();
            msg3.Dispatch(null);


        }

        /// <summary>
        /// Reads the held amount of InfinityEntranceTicket money from a query whose Money is read
        /// right after it runs.
        /// </summary>
        int GetTicketCount()
        {
            var getMoney = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.InfinityEntranceTicket.RawValue);
            getMoney.Query(null);
            var ticket = getMoney.Money;

            return ticket;
        }

        /// <summary>
        /// True only when infinity info exists and its date equals today, computed from current UTC
        /// time with the account's timezone offset and the infinity mode's day border.
        /// </summary>
        bool CheckTodayPlayed(){

            bool todayPlayed = false;
            var infinityModeInfo = storyModule.GetInfinityModeInfo();

            if(infinityModeInfo!=null){
                var serverModule = Melvezo.GameSystem.FindModule<SELRINOR.Network.ServerDataModule>();
                var timezone = serverModule.User.Account.TryRead().timezoneOffset;
                var epochDateTime = EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderInfinity>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), timezone);
                todayPlayed = epochDateTime == infinityModeInfo.date;    
            }

            return todayPlayed;
        }

        /// <summary>
        /// Returns true until both chapter0Played and chapter1Played are set, including when there
        /// is no infinity info.
        /// </summary>
        bool IsFirstPlay(){
            var infinityModeInfo = storyModule.GetInfinityModeInfo();
            if(infinityModeInfo==null){
                return true;
            }else if(!infinityModeInfo.chapter0Played){
                return true;
            }else if(infinityModeInfo.chapter0Played && !infinityModeInfo.chapter1Played){
                return true;
            }

            return false;
        }

        Data.InfinityStageData GetFirstStageData(){
            return DB.InfinityModeDataRepository.GetFirstStageData(Repositories.InfinityModeDataRepository.NORMAL_CHAPTER);
        }

        /// <summary>
        /// Always builds the duel from the first stage of the normal chapter.
        /// </summary>
        void StartInfinityDuel(){
            var stageData = GetFirstStageData();
            DuelFactory.CreateDuel(stageData);
        }

        /// <summary>
        /// With at least one ticket it resets with the ticket flag and then starts; with zero it
        /// opens a purchase popup for the first stage priced in gems from
        /// InfinityEntranceTicketPrice, and the purchase handler finishes the restart.
        /// </summary>
        void RestartUsingTicket()
        {
            var stageData = GetFirstStageData();
            int ticketCount=GetTicketCount();
            if(ticketCount > 0)
            {
                storyModule.ResetInfinityMode(true, StartInfinityDuel, null );
            }
            else//티켓이 없을때
            {
                var msg = new ModalModule.OpenStageTicketPurchasePopup();
                msg.StageID = stageData.ID;
                msg.MoneyType = MoneyType.Gem;
                msg.Price = DB.CommonConstants["InfinityEntranceTicketPrice"];
                msg.Dispatch(null);


            }
        }


        /// <summary>
        /// No info or no play yet today means free, as does a day where the run is neither playing
        /// nor finished; playing or finished today means not free. Both flags set together logs an
        /// error and also returns false.
        /// </summary>
        bool IsFreePlay()
        {
            var infinityModeInfo = storyModule.GetInfinityModeInfo();
            var todayPlayed = CheckTodayPlayed();

            if(infinityModeInfo==null){
                return true;
            }else if(!todayPlayed){
                return true;
            }

            if(!infinityModeInfo.isPlaying && !infinityModeInfo.isFinished){
                return true;
            }

            if(infinityModeInfo.isPlaying && !infinityModeInfo.isFinished){
                return false;
            }

            if(!infinityModeInfo.isPlaying && infinityModeInfo.isFinished){
                return false;
            }

            if(infinityModeInfo.isPlaying && infinityModeInfo.isFinished){
                Debug.LogError("5.date가 오늘이고 isPlaying, isFinished 모두 true => 있을 수 없는 상황");
            }

            return false;
        }

        [Handler]
        void Handler(InfinityModeSceneUI.GoDeckEditor msg)
        {
            new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
        }

        [Handler]
        void Handler(InfinityModeSceneUI.StartDuel msg)
        {
            bool firstPlay = IsFirstPlay();

            //초기화 관련 INIT통신을 계속 하지 않도록 최초 플레이시에는 초기화를 하지 않고 바로 게임 시작
            if(firstPlay){
                StartInfinityDuel();
                return;
            }
            
            // Only reached after the first play: a free run resets without the ticket flag,
            // otherwise RestartUsingTicket spends or buys one.
            bool freePlay = IsFreePlay();
            if(freePlay){
                storyModule.ResetInfinityMode(false, StartInfinityDuel, null);
            }else{
                RestartUsingTicket();
            }
        }

        /// <summary>
        /// Reached after buying a ticket from the popup; resets with the ticket flag and starts the
        /// first stage.
        /// </summary>
        [Handler]
        void Handler(StageTicketPurchasePopup.PuhrchaseTicket msg){
            storyModule.ResetInfinityMode(true, StartInfinityDuel, null);
        }
    }
}
