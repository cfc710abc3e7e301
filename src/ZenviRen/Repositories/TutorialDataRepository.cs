using System.Collections.Generic;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The keys of the guides TutorialModule runs (Data/TutorialData), and whether the player
    /// cleared each.
    /// </summary>
    public class TutorialDataRepository
    {
        private readonly List<string> tutorialKeys;

        public TutorialDataRepository()
        {
            tutorialKeys = BundleResources.LoadEncodedJson<List<string>>("Data/TutorialData") ?? new List<string>();
        }

        public List<string> GetAllKeys()
        {
            return new List<string>(tutorialKeys);
        }

        /// <summary>
        /// Cleared as TutorialModule keeps it: the guide itself, or all of them skipped.
        /// </summary>
        public bool Cleared(string key)
        {
            return PlayerPrefs.GetInt(TutorialModule.CLEARED_KEY_PREFIX + key, 0) == 1
                || PlayerPrefs.GetInt(TutorialModule.SKIP_ALL_KEY, 0) == 1;
        }
    }
}
