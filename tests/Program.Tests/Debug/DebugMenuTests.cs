using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;

namespace Program.Tests.Debug
{
    /// <summary>
    /// The in-duel debug menu: an AI practice duel (debug usable) saved from the menu past
    /// its first turn, then loaded, opens the duel scene again on the duel as it was saved, not
    /// started again, and the click closes the menu that it was made from.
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
            CloseAttendancePopup();
            // The AI practice's deck popup, once a deck is picked.
            SwitchAndWait(() => DuelFactory.CreateDuel(JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID), MVStateModule.State.Duel);
            var duel = GameSystem.FindModule<DuelModule>().Duel;
            Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);
            ClickMenu("Turn End");
            Wait(() => duel.Turn == 2 && duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);
            ClickMenu("Add Resource 10");

            ClickMenu("Save Duel(F2)");
            SwitchAndWait(() => ClickMenu("Load Duel(F3)"), MVStateModule.State.Duel);
            var loaded = GameSystem.FindModule<DuelModule>().Duel;
            Assert.NotSame(duel, loaded);
            Assert.Equal(2, loaded.Turn);
            Assert.Equal(duel.UserPlayer.ResourceCount, loaded.UserPlayer.ResourceCount);
            Assert.Equal(duel.OpponentPlayer.HP, loaded.OpponentPlayer.HP);
        }
    }
}
