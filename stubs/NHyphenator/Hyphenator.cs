// Stand-in for the NHyphenator library: hyphenates words with TeX hyphenation patterns (Liang's method).
using System;
using System.Collections.Generic;
using System.Text;

namespace NHyphenator
{
    // Where the hyphenator gets its patterns ("1ba .ach4 ...") and exception words ("as-so-ciate ..."),
    // each separated by white space.
    public interface IHyphenatePatternsLoader
    {
        string LoadPatterns();
        string LoadExceptions();
    }

    public class Hyphenator
    {
        private static readonly char[] Separators = { ' ', '\t', '\r', '\n' };

        private readonly Dictionary<string, int[]> patterns = new Dictionary<string, int[]>();
        private readonly Dictionary<string, int[]> exceptions = new Dictionary<string, int[]>();
        private readonly string hyphenateSymbol;
        private readonly int minWordLength;
        private readonly int minLetterCount;
        private readonly bool hyphenateLastWord;
        private int maxPatternLength;

        // Words shorter than minWordLength stay whole, and a break leaves at least minLetterCount
        // letters on each side. Unless hyphenateLastWord, the last word of a text of several words stays whole.
        public Hyphenator(IHyphenatePatternsLoader loader, string hyphenateSymbol = "&shy;", int minWordLength = 5,
            int minLetterCount = 3, bool hyphenateLastWord = false)
        {
            this.hyphenateSymbol = hyphenateSymbol;
            this.minWordLength = minWordLength;
            this.minLetterCount = minLetterCount;
            this.hyphenateLastWord = hyphenateLastWord;
            foreach (string pattern in (loader.LoadPatterns() ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                AddPattern(pattern);
            foreach (string word in (loader.LoadExceptions() ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                AddException(word);
        }

        // A pattern such as "a1b" or ".ach4": the digits weigh the gaps between the letters.
        private void AddPattern(string pattern)
        {
            var letters = new StringBuilder();
            var weights = new List<int> { 0 };
            foreach (char c in pattern)
            {
                if (char.IsDigit(c))
                {
                    weights[weights.Count - 1] = c - '0';
                }
                else
                {
                    letters.Append(char.ToLowerInvariant(c));
                    weights.Add(0);
                }
            }
            string key = letters.ToString();
            patterns[key] = weights.ToArray();
            maxPatternLength = Math.Max(maxPatternLength, key.Length);
        }

        // An exception word written with its hyphens, such as "as-so-ciate".
        private void AddException(string word)
        {
            var letters = new StringBuilder();
            var breaks = new List<int>();
            foreach (char c in word)
            {
                if (c == '-') breaks.Add(letters.Length);
                else letters.Append(char.ToLowerInvariant(c));
            }
            var levels = new int[letters.Length + 1];
            foreach (int b in breaks) levels[b] = 1;
            exceptions[letters.ToString()] = levels;
        }

        public string HyphenateText(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var words = new List<(int start, int length)>();
            for (int i = 0; i < text.Length;)
            {
                if (!char.IsLetter(text[i])) { i++; continue; }
                int start = i;
                while (i < text.Length && char.IsLetter(text[i])) i++;
                words.Add((start, i - start));
            }
            if (!hyphenateLastWord && words.Count > 1) words.RemoveAt(words.Count - 1);

            var result = new StringBuilder();
            int copied = 0;
            foreach (var (start, length) in words)
            {
                result.Append(text, copied, start - copied);
                result.Append(HyphenateWord(text.Substring(start, length)));
                copied = start + length;
            }
            result.Append(text, copied, text.Length - copied);
            return result.ToString();
        }

        private string HyphenateWord(string word)
        {
            if (word.Length < minWordLength) return word;
            int[] levels = BreakLevels(word.ToLowerInvariant());
            var result = new StringBuilder();
            for (int i = 0; i < word.Length; i++)
            {
                if (i >= minLetterCount && word.Length - i >= minLetterCount && (levels[i] & 1) == 1)
                    result.Append(hyphenateSymbol);
                result.Append(word[i]);
            }
            return result.ToString();
        }

        // levels[i] is the weight of the gap before letter i of the word; an odd weight allows a break.
        private int[] BreakLevels(string word)
        {
            if (exceptions.TryGetValue(word, out int[] exception)) return exception;
            string marked = "." + word + ".";
            var levels = new int[marked.Length + 1];
            for (int i = 0; i < marked.Length; i++)
            {
                for (int length = 1; length <= maxPatternLength && i + length <= marked.Length; length++)
                {
                    if (!patterns.TryGetValue(marked.Substring(i, length), out int[] weights)) continue;
                    for (int k = 0; k < weights.Length; k++)
                        levels[i + k] = Math.Max(levels[i + k], weights[k]);
                }
            }
            // Gap before letter i of the word is the gap before marked[i + 1].
            var wordLevels = new int[word.Length + 1];
            for (int i = 0; i <= word.Length; i++) wordLevels[i] = levels[i + 1];
            return wordLevels;
        }
    }
}
