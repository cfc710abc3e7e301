using System.Collections.Generic;
using IxmeZa;
using Melvezo;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The tutorial's guides (Data/TutorialData) in the order they are played: each is keyed by
    /// the scene it runs on and shows its steps one by one.
    /// </summary>
    public class TutorialDataRepository
    {
        public class TutorialData
        {
            public string Key;
            public List<TutorialStepData> Steps;
        }

        /// <summary>
        /// A step: the object lit up (a path, none for none) and the message shown at the height
        /// given, over a dark background or not. A click on what is lit, or anywhere when nothing
        /// is, ends it.
        /// </summary>
        public class TutorialStepData
        {
            public string Target;
            public string Message;
            public float MessageY;
            public bool Background;
        }

        private readonly List<TutorialData> tutorials;

        public TutorialDataRepository()
        {
            tutorials = BundleResources.LoadEncodedJson<List<TutorialData>>("Data/TutorialData") ?? new List<TutorialData>();
        }

        public int Count
        {
            get { return tutorials.Count; }
        }

        /// <summary>
        /// The guide played after index others, or null past the last.
        /// </summary>
        public TutorialData Get(int index)
        {
            return index < tutorials.Count ? tutorials[index] : null;
        }

        public int IndexOf(string key)
        {
            return tutorials.FindIndex(x => x.Key == key);
        }

        public List<string> GetAllKeys()
        {
            return tutorials.ConvertAll(x => x.Key);
        }

        /// <summary>
        /// Finished, as TutorialModule keeps it.
        /// </summary>
        public bool Cleared(string key)
        {
            return GameSystem.FindModule<TutorialModule>().IsCleared(IndexOf(key));
        }
    }
}
