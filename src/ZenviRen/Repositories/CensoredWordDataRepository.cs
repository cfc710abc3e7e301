/*
 * Masks a language's censored words in chat text with asterisks, using a table loaded once in the
 * constructor; when that table is missing, no language has words and text comes back unchanged.
 */
using System;
using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Localization;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The words that chat hides, by language.
    /// </summary>
    public class CensoredWordDataRepository
    {
        private readonly Dictionary<Language, List<string>> table;

        public CensoredWordDataRepository()
        {
            table = BundleResources.LoadEncodedJson<Dictionary<Language, List<string>>>("Data/CensoredWordData")
                    ?? new Dictionary<Language, List<string>>();
        }

        /// <summary>
        /// The text with each of the language's censored words, in any case, turned into as many
        /// '*'.
        /// </summary>
        public string GetCensoredChat(Language language, string text)
        {
            List<string> words;
            if (string.IsNullOrEmpty(text) || !table.TryGetValue(language, out words))
                return text;

            foreach (var word in words)
            {
                // An empty word would match at every index, and the loop below would never end.
                if (string.IsNullOrEmpty(word))
                    continue;
                var index = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
                while (index >= 0)
                {
                    text = text.Substring(0, index) + new string('*', word.Length) + text.Substring(index + word.Length);
                    // Masking keeps the text's length, so the next search starts just past the
                    // stars; "Bad bad" with "bad" becomes "*** ***".
                    index = text.IndexOf(word, index + word.Length, StringComparison.OrdinalIgnoreCase);
                }
            }
            return text;
        }
    }
}
