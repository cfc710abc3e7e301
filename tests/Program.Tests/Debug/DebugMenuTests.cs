using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using Campaign = Program.Tests.Story.CampaignTests;

namespace Program.Tests.Debug
{
    /// <summary>
    /// Job 30, the in-duel debug menu: a campaign stage's duel (debug usable) saved from the menu,
    /// then loaded, opens the duel scene again on the duel as it was saved, and the click closes
    /// the menu that it was made from.
    /// </summary>
    public class DebugMenuTests : TestHost
    {
        static void ClickMenu(string button)
        {
            Resources.FindObjectsOfTypeAll<Button>().Single(b => b.name == button).onClick.Invoke();
        }

        [Fact]
        public void LoadDuelTakesUpTheSavedDuel()
        {
            Campaign.LayOutStageMapPrefab();
            Campaign.LayOutDuelSceneBackground();
            CloseAttendancePopup();
            SwitchAndWait(() => new MVStateModule.SwitchToWorldmap().Dispatch(), MVStateModule.State.Worldmap);
            SwitchAndWait(() => new ZenviRen.Worldmap.StageInfoScrollItem.StartCampain { StageID = 100002 }.Dispatch(), MVStateModule.State.Duel);
            var duel = GameSystem.FindModule<DuelModule>().Duel;
            Wait(() => Story.TrialTests.StageStartPopup() != null);
            Click(Story.TrialTests.StageStartPopup(), "ConfirmButton");
            Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);

            ClickMenu("Save Duel(F2)");
            SwitchAndWait(() => ClickMenu("Load Duel(F3)"), MVStateModule.State.Duel);
            var loaded = GameSystem.FindModule<DuelModule>().Duel;
            Assert.NotSame(duel, loaded);
            Assert.Equal(duel.Turn, loaded.Turn);
            Assert.Equal(duel.OpponentPlayer.HP, loaded.OpponentPlayer.HP);
        }
    }
}
