/*
 * Tests that the seasonal settings file takes effect only while today lies between its start and
 * end dates. Each case writes the settings JSON under the test binaries' Resources folder and
 * calls the static date check. It then registers a fresh SeasonalControlModule and reads its
 * banner prefab path and main menu playlist. The constructor saves any shipped file, and Dispose
 * writes that copy back, or deletes the written file if there was none, so later tests see the
 * original settings.
 */
using System;
using System.IO;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Melvezo
{
    /// <summary>
    /// The season, read from Resources/Seasonal/SeasonalControl, decides the splash art check, the
    /// main menu banner and the main menu music only between its dates.
    /// </summary>
    public class SeasonalControlTests : IDisposable
    {
        readonly string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Seasonal", "SeasonalControl.json");
        readonly string shipped;

        public SeasonalControlTests()
        {
            // Null means no file was shipped, which tells Dispose to delete the file instead of
            // restoring it.
            shipped = File.Exists(file) ? File.ReadAllText(file) : null;
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
        }

        public void Dispose()
        {
            if (shipped != null)
                File.WriteAllText(file, shipped);
            else if (File.Exists(file))
                File.Delete(file);
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        void WriteSeason(DateTime start, DateTime end)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Dates are written as yyyy-MM-dd, so only the day counts; the test expects a season
            // running from yesterday to today to still apply.
            File.WriteAllText(file, "{ \"StartDate\": \"" + start.ToString("yyyy-MM-dd") + "\", \"EndDate\": \"" + end.ToString("yyyy-MM-dd") + "\"," +
                                    " \"Prefabs\": { \"MainMenuBanner\": \"Seasonal/Prefabs/Banner\" }," +
                                    " \"Playlists\": { \"MainMenuSoundtrack\": \"WinterTheme\" } }");
            // The engine is reset after every write, before the date check or a new module reads
            // the file.
            EngineHost.Reset();
        }

        [Fact]
        public void SeasonAppliesOnlyBetweenItsDates()
        {
            WriteSeason(DateTime.Now.AddDays(-1), DateTime.Now);
            Assert.True(SeasonalControlModule.VerifyDatesBeforeBundleSettle());
            var module = new SeasonalControlModule();
            GameSystem.RegisterModule(module);
            Assert.Equal("Seasonal/Prefabs/Banner", module.GetPrefabPath("MainMenuBanner"));
            Assert.Equal("WinterTheme", module.GetSeasonPlaylist("MainMenuSoundtrack", "MainMenuScene"));
            GameSystem.UnregisterModule(module);

            // For a season that ended yesterday, the date check fails, no banner path is returned
            // and the playlist lookup falls back to the default passed in, here "MainMenuScene".
            WriteSeason(DateTime.Now.AddDays(-10), DateTime.Now.AddDays(-1));
            Assert.False(SeasonalControlModule.VerifyDatesBeforeBundleSettle());
            module = new SeasonalControlModule();
            GameSystem.RegisterModule(module);
            Assert.Null(module.GetPrefabPath("MainMenuBanner"));
            Assert.Equal("MainMenuScene", module.GetSeasonPlaylist("MainMenuSoundtrack", "MainMenuScene"));
        }
    }
}
