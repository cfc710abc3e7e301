/*
 * Checks that a restart tears down the running game and rebuilds it from the start scene. The test
 * frames from the start scene to a logged-in main menu and records the Execution object, the login
 * module and the module type names. After the restart and one frame, it expects the start scene to
 * be active, the old objects gone and a splash loader waiting. Framing on to the main menu must
 * then give one InitialExecution, the same modules and a new LoginModule. The constructor and
 * Dispose reset both the engine host and GameSystem, so each test starts and ends from a bare
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenviRen;

namespace Program.Tests.Melvezo
{
    /// <summary>
    /// The restart: RestartManager drops everything the run made, the kept objects too,
    /// and loads StartScene again, whose splash loader brings the bootstrap back up.
    /// </summary>
    public class RestartTests : IDisposable
    {
        public RestartTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static List<string> ModuleNames()
        {
            return GameSystem.ModuleManager.ToList().Select(m => m.GetType().Name).ToList();
        }

        static bool AtMainMenu()
        {
            return GameSystem.IsInitialized && GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.MainMenu;
        }

        static void RunToMainMenu()
        {
            // Frames at most 600 times and stops as soon as the main menu is reached; the asserts
            // after the loop turn a timeout into a failed test instead of a hang.
            for (int i = 0; i < 600 && !AtMainMenu(); ++i)
                EngineHost.Frame();
            Assert.True(AtMainMenu());
            Assert.True(LoginModule.IsLoggedIn);
        }

        [Fact]
        public void RestartGoesBackThroughStartSceneAndTheBootstrapComesUpOnce()
        {
            TestHost.LoadStartScene();
            RunToMainMenu();
            var firstExecution = GameObject.Find("Execution");
            var firstLogin = GameSystem.FindModule<LoginModule>();
            var modules = ModuleNames();
            Assert.NotNull(firstExecution);
            Assert.Contains("LoginModule", modules);

            RestartManager.Restart();
            Assert.False(GameSystem.IsInitialized);

            // The load takes the kept objects with it; the splash loader waits its 15 frames.
            EngineHost.Frame();
            Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
            // Unity overloads == for its objects, so a destroyed object compares equal to null
            // even though this reference is still held.
            Assert.True(firstExecution == null);
            Assert.Empty(Resources.FindObjectsOfTypeAll<InitialExecution>());
            Assert.NotNull(GameObject.FindObjectOfType<SplashLoader>());

            RunToMainMenu();
            Assert.Single(Resources.FindObjectsOfTypeAll<InitialExecution>());
            // The lists are compared element by element, so the rebuilt modules must match the
            // first run in both names and order.
            Assert.Equal(modules, ModuleNames());
            // NotSame shows that the login module was created anew and not kept across the
            // restart.
            Assert.NotSame(firstLogin, GameSystem.FindModule<LoginModule>());
        }
    }
}
