using System;
using IxmeZa;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 25: the graphics quality the options set is kept in PlayerPrefs across a restart; the
    /// graphics module answers the options' values (the duel's effects are on unless turned off).
    /// </summary>
    public class GraphicsSettingsTests : IDisposable
    {
        public GraphicsSettingsTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static void RunToMainMenu()
        {
            for (int i = 0; i < 600 && !(GameSystem.IsInitialized && GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.MainMenu); ++i)
                EngineHost.Frame();
            Assert.True(GameSystem.IsInitialized && LoginModule.IsLoggedIn);
        }

        static string Ask(GraphicsConfigModule.ConfigType type)
        {
            var query = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = type };
            Assert.True(query.Query());
            return query.ConfigValue.Value;
        }

        [Fact]
        public void TheQualityChosenIsKeptAcrossARestart()
        {
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            RunToMainMenu();
            Assert.Equal("NormalQuality", Ask(GraphicsConfigModule.ConfigType.Quality));
            Assert.Equal("False", Ask(GraphicsConfigModule.ConfigType.NoFX));

            // What the options' low quality toggle sets.
            GraphicsConfigModule.GraphicsConfigChangedBroadcast changed = null;
            GameSystem.Dispatcher.RegisterHandler<GraphicsConfigModule.GraphicsConfigChangedBroadcast>(m => changed = m);
            GraphicsConfig.SetConfigValue(GraphicsConfigModule.ConfigType.Quality, GraphicsConfigModule.QualityOption.LowQuality.ToString());
            Assert.Equal("LowQuality", changed.ConfigValue);

            RestartManager.Restart();
            RunToMainMenu();
            Assert.Equal("LowQuality", Ask(GraphicsConfigModule.ConfigType.Quality));
            Assert.True(GraphicsConfig.IsLowQuality);
            Assert.True(GraphicsConfig.BelowNormalQuality);
        }
    }
}
