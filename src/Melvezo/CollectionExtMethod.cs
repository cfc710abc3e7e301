using System.Collections.Generic;

namespace Melvezo
{
    public static class CollectionExtMethod
    {
        /// <summary>
        /// Adds the item unless the list already holds it.
        /// </summary>
        public static void AddIfNotExist<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Adds every item; the set keeps one of each.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                set.Add(item);
            }
        }
    }
}
