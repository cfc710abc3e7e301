using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.HomeMenu;
using ZenviRen.UI.MainMenu;

namespace Program.Tests.States
{
    /// <summary>
    /// The program runs from the example's start scene to the home screen, whose modules
    /// come with the MainMenu state, with its red dots, and whose bottom menu shows over it; a map
    /// button leads to another state and the back step of the history returns to the home screen.
    /// </summary>
    public class HomeScreenTests : TestHost
    {
        [Fact]
        public void TheHomeScreenLeadsToAModeAndTheBackStepReturnsToIt()
        {
            // The home screen's modules are the MainMenu state's; the bottom menu shows over it with
            // the home button selected.
            Assert.NotNull(GameSystem.FindModule<MainMenuModule>());
            var mainUI = GameSystem.FindModule<MainUIModule>();
            Assert.NotNull(mainUI);
            Assert.Equal(ZenviRen.UI.MainMenu.State.Show, mainUI.GetMainMenuState());
            // Its red dots are loaded: the new day's attendance reward is still to claim.
            var reddot = GameSystem.FindModule<ZenviRen.ReddotIndicator.ReddotIndicatorModule>();
            Assert.Equal(System.Enum.GetValues(typeof(ZenviRen.Data.IndicatorData)).Length, reddot.IndicatorData.ContentStatus.Count);
            Assert.True(reddot.GetContentStatus(ZenviRen.Data.IndicatorData.AttendanceCheck));

            // The map's card book button leads to the card book, which has no bottom menu.
            Entered.Clear();
            var map = GameObject.Find("HomeMenuMap").GetComponent<HomeMenuMap>();
            map.Button_Collection.onClick.Invoke();
            Wait(() => Entered.Contains(MVStateModule.State.CardBook));
            Assert.Null(GameSystem.FindModule<MainMenuModule>());
            Assert.Equal(ZenviRen.UI.MainMenu.State.Hide, mainUI.GetMainMenuState());

            // With nothing on the history, its back step is the home screen.
            new UIHistoryModule.PopHistory().Dispatch();
            Wait(() => Entered.Contains(MVStateModule.State.MainMenu));
            Assert.Equal(new[] { MVStateModule.State.CardBook, MVStateModule.State.MainMenu }, Entered);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameSystem.FindModule<MainMenuModule>());
            Assert.Equal(ZenviRen.UI.MainMenu.State.Show, mainUI.GetMainMenuState());
        }
    }
}
