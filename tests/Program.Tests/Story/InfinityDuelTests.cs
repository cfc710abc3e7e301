using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.UI.InfinityMode;

namespace Program.Tests.Story
{
    /// <summary>
    /// Job 12: the infinity screen's start plays the first floor's duel with its stage scenario;
    /// a win is reported to the server, which ranks it, and the next floor starts.
    /// </summary>
    public class InfinityDuelTests
    {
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
    }
}
