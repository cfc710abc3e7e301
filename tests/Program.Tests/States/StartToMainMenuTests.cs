using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenviRen;

namespace Program.Tests.States
{
    /// <summary>
    /// Jobs 1 and 4 joined: from the example's start scene the Start state's module logs in to the
    /// server and the game goes on to the MainMenu state.
    /// </summary>
    public class StartToMainMenuTests : IDisposable
    {
        public StartToMainMenuTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        [Fact]
        public void TheStartLogsInAndReachesTheMainMenu()
        {
            var completed = new List<MVStateModule.State>();
            bool listening = false;
            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            for (int i = 0; i < 600 && !completed.Contains(MVStateModule.State.MainMenu); ++i)
            {
                EngineHost.Frame();
                // The bootstrap has run: the Start state is entered on the next frame.
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m.State));
                    listening = true;
                }
            }

            Assert.Equal(new[] { MVStateModule.State.Start, MVStateModule.State.MainMenu }, completed);
            Assert.True(LoginModule.IsLoggedIn);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            // The Start state's module went with its state.
            Assert.Null(GameSystem.FindModule<StartSceneModule>());
        }
    }
}
