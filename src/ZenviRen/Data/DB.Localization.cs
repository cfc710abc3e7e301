using System.Collections.Generic;
using IxmeZa;
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        /// <summary>
        /// The game's texts by key, one string per language, and the language they are shown in.
        /// Until Initialize runs there are no texts and the language is English.
        /// </summary>
        public static class LocalizationDataRepository
        {
            /// <summary>
            /// The PlayerPrefs key under which the language menus keep the chosen language.
            /// </summary>
            const string TARGET_LANGUAGE = "TargetLanguage";

            static Dictionary<string, LocalizationJson> table;
            static Language targetLanguage;

            public static bool IsInitialized { get { return table != null; } }

            /// <summary>
            /// Loads the texts; the language is the one kept in PlayerPrefs, else English.
            /// </summary>
            public static void Initialize()
            {
                table = BundleResources.LoadEncodedJson<Dictionary<string, LocalizationJson>>("Data/LocalizationData")
                        ?? new Dictionary<string, LocalizationJson>();
                targetLanguage = (Language)PlayerPrefs.GetInt(TARGET_LANGUAGE, (int)Language.English);
            }

            /// <summary>
            /// Setting it tells every translator (ChangeLanguageMessage). The caller keeps the choice
            /// in PlayerPrefs.
            /// </summary>
            public static Language TargetLanguage
            {
                get { return targetLanguage; }
                set
                {
                    targetLanguage = value;
                    if (GameSystem.IsInitialized)
                        new ChangeLanguageMessage { language = value }.Dispatch();
                }
            }

            /// <summary>
            /// The target language's name, written in that language.
            /// </summary>
            public static string TargetLanguageName
            {
                get
                {
                    switch (targetLanguage)
                    {
                        case Language.Korean: return "한국어";
                        case Language.Traditional_Chinese: return "繁體中文";
                        case Language.Simplified_Chinese: return "简体中文";
                        case Language.Japanese: return "日本語";
                        case Language.German: return "Deutsch";
                        case Language.Spanish: return "Español";
                        case Language.French: return "Français";
                        case Language.Thai: return "ไทย";
                        case Language.Portuguese: return "Português";
                        default: return "English";
                    }
                }
            }

            public static string TranslateText(string key)
            {
                return TranslateText(key, targetLanguage);
            }

            /// <summary>
            /// Null for an unknown key; a key without text in the language gives its English text.
            /// </summary>
            public static string TranslateText(string key, Language language)
            {
                LocalizationJson entry;
                if (!TryGetEntry(key, out entry))
                    return null;
                var text = GetText(entry, language);
                return string.IsNullOrEmpty(text) ? entry.English : text;
            }

            public static bool Contains(string key)
            {
                LocalizationJson entry;
                return TryGetEntry(key, out entry);
            }

            /// <summary>
            /// Whether the key has a text of its own in the language.
            /// </summary>
            public static bool Contains(string key, Language language)
            {
                LocalizationJson entry;
                return TryGetEntry(key, out entry) && !string.IsNullOrEmpty(GetText(entry, language));
            }

            public static IEnumerable<string> SearchKeyStartsWith(string prefix)
            {
                var keys = new List<string>();
                if (table == null)
                    return keys;
                foreach (var key in table.Keys)
                {
                    if (key.StartsWith(prefix, System.StringComparison.Ordinal))
                        keys.Add(key);
                }
                return keys;
            }

            static bool TryGetEntry(string key, out LocalizationJson entry)
            {
                entry = null;
                return table != null && key != null && table.TryGetValue(key, out entry) && entry != null;
            }

            static string GetText(LocalizationJson entry, Language language)
            {
                switch (language)
                {
                    case Language.English: return entry.English;
                    case Language.Korean: return entry.Korean;
                    case Language.Traditional_Chinese: return entry.Traditional_Chinese;
                    case Language.Simplified_Chinese: return entry.Simplified_Chinese;
                    case Language.Japanese: return entry.Japanese;
                    case Language.German: return entry.German;
                    case Language.Spanish: return entry.Spanish;
                    case Language.French: return entry.French;
                    case Language.Thai: return entry.Thai;
                    case Language.Portuguese: return entry.Portuguese;
                    default: return null;
                }
            }
        }
    }
}
