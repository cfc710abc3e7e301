using System;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// GameSystem.Config: string settings by key. Load reads the "key=value" lines that
    /// ConfigAsset.SaveTo writes; lines starting with '#' are comments.
    /// </summary>
    public class ConfigTable
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        public bool Contain(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Null for a missing key.
        /// </summary>
        public string Get(string key)
        {
            return values.GetOrDefault(key);
        }

        /// <summary>
        /// "true", "on", "yes" or a non-zero number read as true, any other value as false, and a
        /// missing key as defaultValue.
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false)
        {
            string value;
            if (!values.TryGetValue(key, out value) || value == null)
                return defaultValue;

            value = value.Trim();
            int number;
            if (int.TryParse(value, out number))
                return number != 0;
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(value, "on", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The key's number; a missing key or one that isn't a number reads as defaultValue.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            string value;
            int number;
            if (!values.TryGetValue(key, out value) || value == null || !int.TryParse(value.Trim(), out number))
                return defaultValue;
            return number;
        }

        public void SetBool(string key, bool value)
        {
            values[key] = value ? "true" : "false";
        }

        /// <summary>
        /// Adds the entries of a config text, replacing keys already present.
        /// </summary>
        public void Load(string text)
        {
            var lines = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public void Clear()
        {
            values.Clear();
        }
    }
}
