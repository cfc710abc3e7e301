using Melvezo;
using UnityEngine.SceneManagement;
using Xunit;
using ZenviRen;

namespace Program.Tests.States
{
    /// <summary>
    /// From the example's start scene the Start state's module logs in to the
    /// server and the game goes on to the MainMenu state.
    /// </summary>
    public class StartToMainMenuTests : TestHost
    {
        [Fact]
        public void TheStartLogsInAndReachesTheMainMenu()
        {
            // The host ran the program from the start scene to the main menu.
            Assert.Equal(new[] { MVStateModule.State.Start, MVStateModule.State.MainMenu }, Entered);
            Assert.True(LoginModule.IsLoggedIn);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            // The Start state's module went with its state.
            Assert.Null(GameSystem.FindModule<StartSceneModule>());
        }
    }
}
