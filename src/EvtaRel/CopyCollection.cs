using System;
using System.Collections.Generic;

namespace EvtaRel
{
    /// <summary>
    /// Copies of the collections the duel state keeps. Clone deep-copies each element through its
    /// own Clone; Copy makes a new collection holding the same elements.
    /// </summary>
    public static class CopyCollection
    {
        public static object Clone<T>(List<T> list) where T : ICloneable
        {
            if (list == null)
            {
                return null;
            }

            var result = new List<T>(list.Count);
            foreach (var item in list)
            {
                result.Add(item == null ? default(T) : (T)item.Clone());
            }
            return result;
        }

        public static Queue<T> Copy<T>(Queue<T> queue)
        {
            return queue == null ? null : new Queue<T>(queue);
        }

        public static List<T> Copy<T>(List<T> list)
        {
            return list == null ? null : new List<T>(list);
        }
    }
}
