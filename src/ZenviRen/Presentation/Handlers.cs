using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// The presentation's own handler objects (the scheduler, the board's zones and gauges): they
    /// listen to the dispatcher while the presentation is registered, from Register to
    /// Unregister. Unregister also forgets them, since the scene that holds them goes with it.
    /// </summary>
    public static class Handlers
    {
        private class Entry
        {
            public object Handler;
            public object Filter;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        private static bool registered;

        /// <summary>
        /// A handler added with no filter of its own listens under the presentation's filter.
        /// </summary>
        public static void Add(object handler, object filter = null)
        {
            var entry = new Entry { Handler = handler, Filter = filter };
            entries.Add(entry);
            if (registered)
            {
                GameSystem.RegisterObject(entry.Handler, entry.Filter ?? presentationFilter);
            }
        }

        public static void Remove(object handler)
        {
            var entry = entries.Find(e => e.Handler == handler);
            if (entry == null)
            {
                return;
            }

            entries.Remove(entry);
            if (registered)
            {
                GameSystem.UnregisterObject(entry.Handler, entry.Filter ?? presentationFilter);
            }
        }

        public static void Register(object filter)
        {
            if (registered)
            {
                return;
            }

            registered = true;
            presentationFilter = filter;
            foreach (var entry in entries)
            {
                GameSystem.RegisterObject(entry.Handler, entry.Filter ?? presentationFilter);
            }
        }

        public static void Unregister(object filter)
        {
            if (!registered)
            {
                return;
            }

            foreach (var entry in entries)
            {
                GameSystem.UnregisterObject(entry.Handler, entry.Filter ?? filter);
            }

            entries.Clear();
            registered = false;
            presentationFilter = null;
        }

        private static object presentationFilter;
    }
}
