/*
 * IModule instances are kept sorted by ModulePriority, and this class drives their per-frame
 * calls. Remove and Clear flag an entry Removed before dropping it, and that flag is how a walk
 * already holding a copy skips the entry. FixedUpdate, Update and LastUpdate go through Walk,
 * which reuses a spare list. LateUpdate instead gathers the ILateUpdate modules and orders them by
 * their own priority.
 */
using System;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// The registered modules, by ascending priority and then in registration order. The frame
    /// calls walk a copy, so a module may register or unregister modules from inside them; one
    /// unregistered during the walk is not called again.
    /// </summary>
    public class ModuleManager
    {
        /// <summary>
        /// Copies made by Walk hold these same Entry objects, so setting Removed here is seen by
        /// every walk in progress.
        /// </summary>
        class Entry
        {
            public IModule Module;
            public int Priority;
            public bool Removed;
        }

        List<Entry> entries = new List<Entry>();
        List<Entry> walking = new List<Entry>();

        public bool Contains(IModule module)
        {
            return IndexOf(module) >= 0;
        }

        public bool Add(IModule module, ModulePriority priority)
        {
            // Null and duplicates, compared by reference, are refused, so a module is held at most
            // once.
            if (module == null || Contains(module))
                return false;

            var entry = new Entry();
            entry.Module = module;
            entry.Priority = (int)priority;
            // Scans back from the end only past higher priorities. For example, with priorities
            // [0, 10, 10, 20] a new 10 goes in at index 3, after the existing 10s.
            int index = entries.Count;
            while (index > 0 && entries[index - 1].Priority > entry.Priority)
                --index;
            entries.Insert(index, entry);
            return true;
        }

        public bool Remove(IModule module)
        {
            int index = IndexOf(module);
            if (index < 0)
                return false;
            // The flag is set before removal so a walk iterating its copy skips this entry.
            entries[index].Removed = true;
            entries.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            // Flags every entry so that walks already running stop calling the modules.
            for (int i = 0; i < entries.Count; ++i)
                entries[i].Removed = true;
            entries.Clear();
        }

        /// <summary>
        /// The first module, in priority order, that is a T.
        /// </summary>
        public T Find<T>() where T : class
        {
            for (int i = 0; i < entries.Count; ++i)
            {
                var module = entries[i].Module as T;
                if (module != null)
                    return module;
            }
            return null;
        }

        public IModule Find(Type type)
        {
            for (int i = 0; i < entries.Count; ++i)
            {
                var module = entries[i].Module;
                if (type.IsInstanceOfType(module))
                    return module;
            }
            return null;
        }

        /// <summary>
        /// Modules in priority order.
        /// </summary>
        public List<IModule> ToList()
        {
            var list = new List<IModule>(entries.Count);
            for (int i = 0; i < entries.Count; ++i)
                list.Add(entries[i].Module);
            return list;
        }

        public void FixedUpdate()
        {
            Walk(m => m.FixedUpdate());
        }

        public void Update()
        {
            Walk(m => m.Update());
        }

        public void LastUpdate()
        {
            Walk(m => m.LastUpdate());
        }

        /// <summary>
        /// Modules that are also ILateUpdate, by their LateUpdatePriority.
        /// </summary>
        public void LateUpdate()
        {
            List<ILateUpdate> lates = null;
            for (int i = 0; i < entries.Count; ++i)
            {
                var late = entries[i].Module as ILateUpdate;
                if (late == null)
                    continue;
                if (lates == null)
                    lates = new List<ILateUpdate>();
                lates.Add(late);
            }
            if (lates == null)
                return;
            // Priorities are compared by subtraction. List.Sort is not stable, so modules with
            // equal LateUpdatePriority have no set order.
            lates.Sort((a, b) => a.LateUpdatePriority - b.LateUpdatePriority);
            for (int i = 0; i < lates.Count; ++i)
            {
                // Rechecked on each call, so a module removed by an earlier LateUpdate in this
                // pass is skipped.
                if (Contains((IModule)lates[i]))
                    lates[i].LateUpdate();
            }
        }

        void Walk(Action<IModule> call)
        {
            if (entries.Count == 0)
                return;
            // A nested walk (a frame call made from inside one) gets its own copy.
            var list = walking;
            // Leaving a new list in walking means a nested walk cannot clear the list this walk is
            // iterating.
            walking = new List<Entry>();
            list.AddRange(entries);
            // Modules added during the walk are not in the copy, so they are first called on the
            // next frame call.
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].Removed)
                    call(list[i].Module);
            }
            list.Clear();
            // Puts the emptied list back as the spare. After a nested walk, this replaces the
            // fresh list that walk left behind.
            walking = list;
        }

        /// <summary>
        /// Matches by reference, so two equal but distinct module objects are both accepted.
        /// </summary>
        int IndexOf(IModule module)
        {
            for (int i = 0; i < entries.Count; ++i)
            {
                if (ReferenceEquals(entries[i].Module, module))
                    return i;
            }
            return -1;
        }
    }
}
