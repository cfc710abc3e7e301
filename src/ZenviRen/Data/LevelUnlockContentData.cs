/*
 * Pairs a level with the localization keys of the content it unlocks. The level-only constructor
 * starts with an empty list, so keys can be added without a null check. The two-argument
 * constructor stores the caller's list itself, so later changes to that list show up here.
 */
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class LevelUnlockContentData
    {
        public LevelUnlockContentData(int level_, List<string> keys_)
        {
            Level = level_;
            UnlockContentsLocalizationKey = keys_;
        }
        public LevelUnlockContentData(int level)
        {
            Level = level;
            UnlockContentsLocalizationKey = new List<string>();
        }

        public int Level { get; private set; }
        public List<string> UnlockContentsLocalizationKey { get; private set; }
    }
}
