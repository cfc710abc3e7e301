/*
 * Supplies tip sentences in shuffled order without repeats. TipSentenceKeys gathers the keys once
 * when constructed. When DB is initialized they come from the tip table; otherwise they come from
 * localization keys starting with "TipSentenceData/". The picker shuffles the keys into a stack,
 * pops one per request and translates it. When the stack runs out it reshuffles, so each key
 * appears once per cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen
{
    namespace UI
    {
        class TipSentenceKeys
        {
            public List<string> SentenceKeys { get; private set; }
            public TipSentenceKeys()
            {
                LoadTipSentenceKeysFromDB();
            }

            private void LoadTipSentenceKeysFromDB()
            {
                SentenceKeys = new List<string>();
                if (DB.IsInitialized)
                {
                    var keysFromDB = DB.TipSentenceDataRepository.GetAllKeys();
                    foreach (var key in keysFromDB)
                    {
                        var data = DB.TipSentenceDataRepository.GetData(key);
                        // Table keys without data are skipped.
                        if (data == null)
                        {
                            continue;
                        }
                        if (IsShowable(data))
                        {
                            // Stores the row's SentenceKey, which is the key later passed to
                            // translation.
                            SentenceKeys.Add(data.SentenceKey);
                        }
                    }
                }
                else
                {
                    // Fallback before DB is initialized: localization keys with the tip prefix,
                    // with duplicates removed.
                    SentenceKeys = DB.LocalizationDataRepository
                        .SearchKeyStartsWith("TipSentenceData/")
                        .Distinct()
                        .ToList();
                }
            }

            private bool IsShowable(TipSentenceData sentenceData)
            {
                return true;
            }
        }

        class TipSentenceRandomPicker
        {
        
            TipSentenceKeys tipSentenceKeys;
        
            Stack<string> keyStackToShow;

            /// <summary>
            /// Static, so all pickers draw from one generator.
            /// </summary>
            static Random random = new Random();

            public TipSentenceRandomPicker(TipSentenceKeys keysToPick)
            {
                tipSentenceKeys = keysToPick;
                MakeStack();
            }
        
            public string GetRandomTipSentence()
            {
                // A null translation is returned as an empty string.
                return DB.LocalizationDataRepository.TranslateText(Pop()) ?? string.Empty;
            }

            public string GetRandomTipSentence(Language targetLanguage)
            {
                return DB.LocalizationDataRepository.TranslateText(Pop(), targetLanguage) ?? string.Empty;
            }

            private string Pop()
            {
                if (keyStackToShow.Count <= 0)
                {
                    MakeStack();
                }
                // Still empty after a reshuffle means there are no keys, and an empty key is
                // returned.
                return (keyStackToShow.Count > 0) ? keyStackToShow.Pop() : string.Empty;
            }
        
            private void MakeStack()
            {
                // keyStackToShow가 비어있을 때만 호출
                var sentence = Shuffle(tipSentenceKeys.SentenceKeys);
                // The stack pushes in list order and pops the last element first; the order is
                // already random, so this does not matter.
                keyStackToShow = new Stack<string>(sentence);
            }
        
            /// <summary>
            /// Fisher–Yates shuffle on a copy, leaving the source list unchanged. Each position
            /// from the end down to 1 swaps with a random index up to and including itself. For 3
            /// keys, position 2 swaps with one of 0..2, then position 1 swaps with 0 or 1.
            /// </summary>
            private List<string> Shuffle(List<string> shuffleTarget)
            {
                string[] temp = shuffleTarget.ToArray();
                int targetLength = temp.Length;
        
                while (targetLength > 1)
                {
                    targetLength--;
                    int next = random.Next(targetLength + 1);
                    string value = temp[next];
                    temp[next] = temp[targetLength];
                    temp[targetLength] = value;
                }
                return new List<string>(temp);
            }
        }
    }
}
