using System.Collections.Generic;
using System.Linq;

namespace ZenviRen
{
    /// <summary>
    /// One player's record of the duel: values counted under key paths such as
    /// ["Recruit", card name]. A key read back sums every path that starts with it, so ["Recruit"]
    /// is every recruit and ["Recruit", name] the recruits of that card.
    /// </summary>
    public class Archive
    {
        readonly List<KeyValuePair<List<string>, int>> entries = new List<KeyValuePair<List<string>, int>>();

        public void Record(List<string> key, int value)
        {
            entries.Add(new KeyValuePair<List<string>, int>(new List<string>(key), value));
        }

        public int Get(List<string> key)
        {
            return entries.Where(entry => entry.Key.Count >= key.Count && entry.Key.Take(key.Count).SequenceEqual(key))
                          .Sum(entry => entry.Value);
        }

        public int Get(string key)
        {
            return Get(new List<string> { key });
        }
    }
}
