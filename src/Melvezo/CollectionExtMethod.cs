using System;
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
        /// Adds the item unless it is null.
        /// </summary>
        public static void AddIfNotNull<T>(this List<T> list, T item) where T : class
        {
            if (item != null)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// The index of the item (arrays and lists), -1 when it isn't there.
        /// </summary>
        public static int FindIndex<T>(this IList<T> list, T item)
        {
            return list.IndexOf(item);
        }

        public static bool IsEmpty<T>(this List<T> list)
        {
            return list.Count == 0;
        }

        /// <summary>
        /// True for null as for an empty list.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }

        public static T LastElement<T>(this List<T> list)
        {
            return list[list.Count - 1];
        }

        /// <summary>
        /// Adds count default items.
        /// </summary>
        public static void Fill<T>(this List<T> list, int count)
        {
            for (var i = 0; i < count; i++)
            {
                list.Add(default(T));
            }
        }

        /// <summary>
        /// Puts the items in a random order, each order as likely.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// Removes the items that are a T and match, and returns them in their order.
        /// </summary>
        public static List<T> PopAll<T>(this System.Collections.IList list, Func<T, bool> match)
        {
            var popped = new List<T>();
            for (var i = 0; i < list.Count; )
            {
                if (list[i] is T item && match(item))
                {
                    popped.Add(item);
                    list.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return popped;
        }

        /// <summary>
        /// Removes the first item that matches; false when none does.
        /// </summary>
        public static bool Remove<T>(this List<T> list, Predicate<T> match)
        {
            var index = list.FindIndex(match);
            if (index < 0)
            {
                return false;
            }
            list.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Whether an item is a T.
        /// </summary>
        public static bool Contains<T>(this System.Collections.IList list)
        {
            foreach (var item in list)
            {
                if (item is T)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first item that is a T, or null.
        /// </summary>
        public static T Find<T>(this System.Collections.IList list) where T : class
        {
            foreach (var item in list)
            {
                if (item is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// A new list of each item converted.
        /// </summary>
        public static List<TResult> Convert<T, TResult>(this List<T> list, Func<T, TResult> convert)
        {
            var result = new List<TResult>(list.Count);
            foreach (var item in list)
            {
                result.Add(convert(item));
            }
            return result;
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
