using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Melvezo
{
    /// <summary>
    /// StartScene's splash loader makes FirstAwake on frame 15, which makes the Execution
    /// object, whose bootstrap starts GameSystem and the game's modules; from then on every frame
    /// reaches the modules.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Records the frame calls a module gets, in order.
        /// </summary>
        class ProbeModule : Module
        {
            public List<string> Calls = new List<string>();
            public override void Update() { Calls.Add("Update@" + Time.frameCount); }
            public override void LastUpdate() { Calls.Add("LastUpdate@" + Time.frameCount); }
        }

        public StartTests()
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
        public void SplashLoaderStartsTheBootstrapAndItsModules()
        {
            var started = new List<string>();
            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);

            for (int i = 0; i < 15; ++i)
                EngineHost.Frame();
            Assert.False(GameSystem.IsInitialized);
            Assert.Null(GameObject.Find("Execution"));

            // Frame 15 of the loader's Update: FirstAwake, then Execution and the bootstrap.
            EngineHost.Frame();
            var execution = GameObject.Find("Execution");
            Assert.NotNull(execution);
            Assert.NotNull(execution.GetComponent<InitialExecution>());
            Assert.NotNull(execution.GetComponent<LastExecution>());
            Assert.True(GameSystem.IsInitialized);
            Assert.NotNull(GameSystem.FindModule<ResolutionModule>());
            Assert.NotNull(GameSystem.FindModule<SeasonalControlModule>());
            Assert.Null(GameObject.FindObjectOfType<SplashLoader>());

            GameSystem.Dispatcher.RegisterHandler<InitialExecution.Started>(m => started.Add("Started"));
            var probe = new ProbeModule();
            GameSystem.RegisterModule(probe);
            EngineHost.Frame();
            EngineHost.Frame();

            Assert.Equal(new[] { "Started" }, started);
            int frame = Time.frameCount;
            Assert.Equal(new[]
            {
                "Update@" + (frame - 1), "LastUpdate@" + (frame - 1),
                "Update@" + frame, "LastUpdate@" + frame,
            }, probe.Calls);

            // The Execution object outlives the start scene.
            EngineHost.LoadScene("Empty");
            EngineHost.Frame();
            Assert.NotNull(GameObject.Find("Execution"));
            Assert.Equal("Update@" + Time.frameCount, probe.Calls[probe.Calls.Count - 2]);
        }
    }
}
