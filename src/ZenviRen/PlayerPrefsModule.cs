using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json;
using SELRINOR.Network;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// The logged-in user's own preferences (red dots seen, unlocks shown, ratings given), kept
    /// apart from other users of the device: one PlayerPrefs entry per user. They are ready once
    /// the user has logged in; before that reads give the default and writes are dropped.
    /// </summary>
    public class PlayerPrefsModule : Module
    {
        const string STORE_KEY_PREFIX = "UserPrefs_";
        const string REDDOT_KEY_PREFIX = "Reddot_";
        const string SPECIAL_MISSION_UNLOCKED_KEY_PREFIX = "SpecialMissionUnlocked_";

        [Injection]
        ServerDataModule serverData;

        string storeKey;
        Dictionary<string, string> values;

        [Handler]
        void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            storeKey = STORE_KEY_PREFIX + serverData.UserId;
            var text = PlayerPrefs.GetString(storeKey, string.Empty);
            values = string.IsNullOrEmpty(text)
                ? new Dictionary<string, string>()
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
        }

        public bool PlayerPrefsReady()
        {
            return values != null;
        }

        public string GetString(string key, string defaultValue = null)
        {
            string value;
            if (values == null || !values.TryGetValue(key, out value))
                return defaultValue;
            return value;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            var value = GetString(key);
            return value == null ? defaultValue : value == bool.TrueString;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// A red dot's state, under its content key.
        /// </summary>
        public bool GetBool_Reddot(string key, bool defaultValue)
        {
            return GetBool(REDDOT_KEY_PREFIX + key, defaultValue);
        }

        public void SetBool_Reddot(string key, bool value)
        {
            if (SetBoolWithoutSave(REDDOT_KEY_PREFIX + key, value))
                Save();
        }

        /// <summary>
        /// Whether the stored value changed; Save writes it.
        /// </summary>
        public bool SetBoolWithoutSave(string key, bool value)
        {
            return SetWithoutSave(key, value ? bool.TrueString : bool.FalseString);
        }

        /// <summary>
        /// The special mission chapter unlocked, of the normal or hard missions; Save writes it.
        /// </summary>
        public bool SetSpecialMissionUnlocked(bool isHard, int chapterNumber)
        {
            return SetWithoutSave(SPECIAL_MISSION_UNLOCKED_KEY_PREFIX + (isHard ? "Hard_" : "Normal_") + chapterNumber, bool.TrueString);
        }

        public void SaveStringIfChanged(string key, string value)
        {
            if (SetWithoutSave(key, value))
                Save();
        }

        public void SaveIntIfChanged(string key, int value)
        {
            SaveStringIfChanged(key, value.ToString());
        }

        public void Save()
        {
            if (values == null)
                return;

            PlayerPrefs.SetString(storeKey, JsonConvert.SerializeObject(values));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes every key that matches, and saves.
        /// </summary>
        public void DeleteAll(Predicate<string> match)
        {
            if (values == null)
                return;

            foreach (var key in values.Keys.Where(key => match(key)).ToList())
                values.Remove(key);
            Save();
        }

        bool SetWithoutSave(string key, string value)
        {
            if (values == null || GetString(key) == value)
                return false;

            values[key] = value;
            return true;
        }
    }
}
