// Stand-in for Unity's UnityEngine.PlayerPrefs: keeps its values in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        /// <summary>
        /// Not a Unity member, since Unity's PlayerPrefs offers only DeleteAll for this; it lets
        /// code in this assembly empty the in-memory store.
        /// </summary>
        internal static void Clear() { s_Values.Clear(); }

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value ?? string.Empty; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }

        // Values live in memory; there is nothing to flush.
        public static void Save() {}
    }
}
