using System.Collections.Generic;

namespace Melvezo
{
    public static class DictionaryExtMethod
    {
        /// <summary>
        /// The value under key, or defaultValue when the key is missing (or null).
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            if (key == null || !dict.TryGetValue(key, out value))
                return defaultValue;
            return value;
        }

        public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            if (key == null || !dict.TryGetValue(key, out value))
                return defaultValue;
            return value;
        }

        /// <summary>
        /// Sets the value under key, adding the key when it is missing.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            dict[key] = value;
        }
    }

    public static class ListExtMethod
    {
        /// <summary>
        /// Removes the last element and returns it.
        /// </summary>
        public static T RemoveLast<T>(this List<T> list)
        {
            int index = list.Count - 1;
            T last = list[index];
            list.RemoveAt(index);
            return last;
        }

        /// <summary>
        /// Removes the item at index by moving the last item into its place; the order is not
        /// kept.
        /// </summary>
        public static void SwitchingRemoveAt<T>(this List<T> list, int index)
        {
            int last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
        }
    }
}
