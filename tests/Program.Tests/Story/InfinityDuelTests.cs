using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using Xunit;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.InfinityMode;

namespace Program.Tests.Story
{
    /// <summary>
    /// The infinity screen's start plays the first floor's duel with its stage scenario;
    /// a win is reported to the server, which ranks it, and the next floor starts. The day's first
    /// entry is free; another that day takes an entrance ticket, bought with gems when the user
    /// holds none.
    /// </summary>
    public class InfinityDuelTests
    {
        /// <summary>
        /// Enters the infinity screen and starts the first floor's duel, up to the player's first
        /// main phase.
        /// </summary>
        static EvtaRel.Duel.Duel StartTheFirstFloor(TestHost host)
        {
            CampaignTests.LayOutDuelSceneBackground();
            host.CloseAttendancePopup();
            host.SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Infinity).Dispatch(), MVStateModule.State.Infinity);
            host.SwitchAndWait(() => new InfinityModeSceneUI.StartDuel().Dispatch(), MVStateModule.State.Duel);
            var duel = GameSystem.FindModule<DuelModule>().Duel;
            host.Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);
            return duel;
        }

        [Fact]
        public void TheScreensStartPlaysTheFirstFloorAndAWinGoesOnToTheNext()
        {
            using (var host = new TestHost())
            {
                CampaignTests.LayOutDuelSceneBackground();
                host.CloseAttendancePopup();
                host.SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Infinity).Dispatch(), MVStateModule.State.Infinity);
                host.SwitchAndWait(() => new InfinityModeSceneUI.StartDuel().Dispatch(), MVStateModule.State.Duel);
                Assert.Equal("infinity/600001", host.User.DuelStage);

                var duelModule = GameSystem.FindModule<DuelModule>();
                var duel = duelModule.Duel;
                Assert.Equal(DuelType.Infinity, duel.DuelType);
                Assert.Equal("BlackPantherTChalla", duel.GetPlayer(duel.MyPlayerNo.GetOppositePlayerNo()).Leader.Name);
                host.Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);

                // The duel's debug menu wins it.
                duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duel.MyPlayerNo));
                host.Wait(() => host.User.DuelStage == "infinity/600002");
                Assert.Equal(600001, (int)host.User.Document.Read("infinityRecord", "")["floor"]);
                // The next floor's duel is set up in the same scene (its piles built again) and plays.
                host.Wait(() => duelModule.Duel != duel && duelModule.Duel.StageID == 600002 && duelModule.Duel.Phase == Phase.MainPhase, 3000);
            }
        }

        [Fact]
        public void AWinWhoseNextFloorTheServerRefusesEndsInTheResult()
        {
            using (var host = new TestHost())
            {
                var duel = StartTheFirstFloor(host);
                var duelModule = GameSystem.FindModule<DuelModule>();

                // The server refuses the next floor's start; the won duel still ends in its result.
                host.Server.Handle("Story", "Start", (session, arg) => throw new SilvervineServerEngine.InProcess.LogicException("INVALID_STAGE"));
                try
                {
                    host.SwitchAndWait(() => duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duel.MyPlayerNo)), MVStateModule.State.DuelResult);
                }
                finally
                {
                    SilvervineServerEngine.InProcess.StoryCalls.Register(host.Server);
                }
            }
        }

        [Fact]
        public void ASecondEntryTheSameDayIsBoughtWithGemsWithoutATicket()
        {
            using (var host = new TestHost())
            {
                // The first entry plays free; its duel is lost (the debug menu's win for the
                // opponent) and the result leads back to the screen.
                var duel = StartTheFirstFloor(host);
                var duelModule = GameSystem.FindModule<DuelModule>();
                host.SwitchAndWait(() => duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duel.MyPlayerNo.GetOppositePlayerNo())), MVStateModule.State.DuelResult);
                var ui = GameObject.Find("Root/Canvas/ResultUI").GetComponent<DuelResultUI>();
                host.Wait(() => ui.Interactable);
                host.SwitchAndWait(() => TestHost.Click(ui, "GoToMenuButton"), MVStateModule.State.Infinity);

                // Again today, with no ticket and too few gems: the purchase popup's Buy is off.
                var gems = host.ServerData.User.Money.ReadByKey(MoneyType.Gem).free;
                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.ConsumeMoneyAsync("Gem", gems, r => done(), e => fail(e.msg))));
                new InfinityModeSceneUI.StartDuel().Dispatch();
                host.Wait(() => TestHost.Shown<StageTicketPurchasePopup>() != null);
                var popup = TestHost.Shown<StageTicketPurchasePopup>();
                Assert.False(popup.transform.Find("BuyButton").GetComponent<Button>().interactable);
                // The player taps outside it, and it closes.
                popup.transform.Find("Background").GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(null);
                host.Wait(() => TestHost.Shown<StageTicketPurchasePopup>() == null);

                // With the price in gems, Buy takes them and the run starts.
                var price = ZenviRen.Data.DB.CommonConstants["InfinityEntranceTicketPrice"];
                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.AddMoneyAsync("Gem", price, r => done(), e => fail(e.msg))));
                new InfinityModeSceneUI.StartDuel().Dispatch();
                host.Wait(() => TestHost.Shown<StageTicketPurchasePopup>() != null);
                popup = TestHost.Shown<StageTicketPurchasePopup>();
                Assert.True(popup.transform.Find("BuyButton").GetComponent<Button>().interactable);
                host.SwitchAndWait(() => TestHost.Click(popup, "BuyButton"), MVStateModule.State.Duel);
                Assert.Equal("infinity/600001", host.User.DuelStage);
                Assert.Equal(0, host.ServerData.User.Money.ReadByKey(MoneyType.Gem).free);
                Assert.True(host.ServerData.User.Infinity.TryRead().isPlaying);
            }
        }
    }
}
