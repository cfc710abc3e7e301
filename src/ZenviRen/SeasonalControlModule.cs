using System;
using System.Collections.Generic;
using System.Globalization;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// The seasonal event (a holiday look): between its start and end dates the splash art, the
    /// main menu banner and the main menu music come from the season. The season is described by
    /// the built-in resource Seasonal/SeasonalControl, so the dates can be checked before any
    /// asset bundle is settled; without it there is no season.
    /// </summary>
    public class SeasonalControlModule : Module
    {
        const string SETTINGS_PATH = "Seasonal/SeasonalControl";

        class Settings
        {
            public string StartDate;
            public string EndDate;
            /// <summary>
            /// Prefab paths by use, e.g. "MainMenuBanner".
            /// </summary>
            public Dictionary<string, string> Prefabs = new Dictionary<string, string>();
            /// <summary>
            /// Playlist names by use, e.g. "MainMenuSoundtrack".
            /// </summary>
            public Dictionary<string, string> Playlists = new Dictionary<string, string>();
        }

        Settings settings;
        bool inSeason;

        public override void OnRegistered()
        {
            settings = LoadSettings();
            inSeason = IsInSeason(settings, DateTime.Now);
        }

        /// <summary>
        /// True while today is within the season's dates.
        /// </summary>
        public static bool VerifyDatesBeforeBundleSettle()
        {
            return IsInSeason(LoadSettings(), DateTime.Now);
        }

        /// <summary>
        /// The season's prefab for the use, or null out of season.
        /// </summary>
        public string GetPrefabPath(string key)
        {
            if (!inSeason)
                return null;
            return settings.Prefabs.GetOrDefault(key);
        }

        /// <summary>
        /// The season's playlist for the use, or defaultPlaylist out of season.
        /// </summary>
        public string GetSeasonPlaylist(string key, string defaultPlaylist)
        {
            if (!inSeason)
                return defaultPlaylist;
            var playlist = settings.Playlists.GetOrDefault(key);
            return playlist.IsNullOrEmpty() ? defaultPlaylist : playlist;
        }

        static Settings LoadSettings()
        {
            var asset = Resources.Load<TextAsset>(SETTINGS_PATH);
            if (asset == null || asset.text.IsNullOrEmpty())
                return null;
            return JsonConvert.DeserializeObject<Settings>(asset.text);
        }

        /// <summary>
        /// The end date is the last day of the season.
        /// </summary>
        static bool IsInSeason(Settings settings, DateTime now)
        {
            if (settings == null)
                return false;
            DateTime start, end;
            if (!DateTime.TryParse(settings.StartDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out start) ||
                !DateTime.TryParse(settings.EndDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                Debug.LogError("SeasonalControlModule: Invalid dates: " + settings.StartDate + " ~ " + settings.EndDate);
                return false;
            }
            return start.Date <= now.Date && now.Date <= end.Date;
        }
    }
}
