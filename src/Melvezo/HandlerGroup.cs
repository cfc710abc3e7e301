using System;
using System.Collections;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Every handler of one message type. Handlers registered with no filter see every message of
    /// the type; handlers registered under a filter see only messages dispatched with an equal
    /// filter. Within a dispatch, handlers run by ascending priority, then in registration order,
    /// and only those whose kind matches the message's dispatch kind. With a receiver, only that
    /// object's handlers run.
    /// </summary>
    public class HandlerGroup<T> : IHandlerGroup where T : MessageCore
    {
        HandlerPool pool;
        long serial;
        List<HandlerBase> handlers = new List<HandlerBase>();
        List<object> filters = new List<object>();
        Dictionary<object, List<HandlerBase>> filteredHandlers = new Dictionary<object, List<HandlerBase>>();

        public HandlerGroup()
        {
        }

        public Type Type { get { return typeof(T); } }
        public List<object> Filters { get { return filters; } }

        public void Setup(HandlerPool pool)
        {
            this.pool = pool;
        }

        public HandleResult Handle(object receiver, MessageCore msg)
        {
            var result = new HandleResult();
            var kind = msg.FlagKind;
            var list = (pool != null) ? pool.Spawn() : new List<HandlerBase>();

            var filter = msg.Filter;
            var filtered = (filter != null) ? filteredHandlers.GetOrDefault(filter) : null;
            Merge(list, handlers, filtered);

            for (int i = 0; i < list.Count; ++i)
            {
                var handler = list[i];
                if (handler.Removed)
                    continue;
                if (handler.Desc.Kind != kind)
                    continue;
                if (receiver != null && !ReferenceEquals(handler.Target, receiver))
                    continue;

                // A once-only handler leaves before it runs, so a dispatch from inside it does not
                // reach it again.
                if (handler.Desc.Once)
                    Remove(handler);

                result.IsHandled = true;
                if (handler.Invoke(msg))
                {
                    result.IsChainBreaked = true;
                    break;
                }
            }

            if (pool != null)
                pool.Despawn(list);
            return result;
        }

        public bool Register(Delegate dg, object filter, HandlerDesc desc)
        {
            var handler = CreateHandler(dg);
            if (handler == null)
                return false;
            handler.Filter = filter;
            handler.Desc = desc;
            handler.Serial = ++serial;

            List<HandlerBase> list = handlers;
            if (filter != null)
            {
                list = filteredHandlers.GetOrDefault(filter);
                if (list == null)
                {
                    list = new List<HandlerBase>();
                    filteredHandlers.Add(filter, list);
                    filters.Add(filter);
                }
            }
            Insert(list, handler);
            return true;
        }

        public bool IsRegistered(Delegate dg, object filter, HandlerDesc desc)
        {
            var list = GetHandlerList(filter);
            if (list == null)
                return false;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].Matches(dg))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by target, method and filter. The kind and priority in desc are not compared.
        /// </summary>
        public bool Unregister(DelegateInfo dgInfo, object filter, HandlerDesc desc)
        {
            var list = GetHandlerList(filter);
            if (list == null)
                return false;
            for (int i = 0; i < list.Count; ++i)
            {
                var handler = list[i];
                if (!handler.Matches(dgInfo))
                    continue;
                Remove(handler);
                return true;
            }
            return false;
        }

        public bool UnregisterAllByFilter(object filter)
        {
            if (filter == null)
                return false;
            var list = filteredHandlers.GetOrDefault(filter);
            if (list == null)
                return false;
            for (int i = 0; i < list.Count; ++i)
                list[i].Removed = true;
            filteredHandlers.Remove(filter);
            filters.Remove(filter);
            return true;
        }

        public List<HandlerBase> GetHandlerList(object filter)
        {
            if (filter == null)
                return handlers;
            return filteredHandlers.GetOrDefault(filter);
        }

        void Remove(HandlerBase handler)
        {
            handler.Removed = true;
            if (handler.Filter == null)
            {
                handlers.Remove(handler);
                return;
            }
            var list = filteredHandlers.GetOrDefault(handler.Filter);
            if (list == null)
                return;
            list.Remove(handler);
            if (list.Count == 0)
            {
                filteredHandlers.Remove(handler.Filter);
                filters.Remove(handler.Filter);
            }
        }

        static HandlerBase CreateHandler(Delegate dg)
        {
            var action = dg as Action<T>;
            if (action != null)
                return new ActionHandler<T>(action);
            var chain = dg as Func<T, bool>;
            if (chain != null)
                return new ChainHandler<T>(chain);
            var chore = dg as Func<T, IEnumerator>;
            if (chore != null)
                return new ChoreHandler<T>(chore);
            return null;
        }

        static void Insert(List<HandlerBase> list, HandlerBase handler)
        {
            int index = list.Count;
            while (index > 0 && list[index - 1].Desc.Priority > handler.Desc.Priority)
                --index;
            list.Insert(index, handler);
        }

        /// <summary>
        /// Both lists are already in order, so they are merged by priority, then by registration.
        /// </summary>
        static void Merge(List<HandlerBase> dest, List<HandlerBase> a, List<HandlerBase> b)
        {
            if (b == null)
            {
                dest.AddRange(a);
                return;
            }
            int i = 0, j = 0;
            while (i < a.Count && j < b.Count)
            {
                var l = a[i];
                var r = b[j];
                bool takeLeft = l.Desc.Priority < r.Desc.Priority ||
                                (l.Desc.Priority == r.Desc.Priority && l.Serial < r.Serial);
                if (takeLeft) { dest.Add(l); ++i; }
                else { dest.Add(r); ++j; }
            }
            for (; i < a.Count; ++i) dest.Add(a[i]);
            for (; j < b.Count; ++j) dest.Add(b[j]);
        }
    }

    /// <summary>
    /// Handler lists handed out for one dispatch at a time, so a handler may register or
    /// unregister while the group is being walked. Nested dispatches take further lists.
    /// </summary>
    public class HandlerPool
    {
        Stack<List<HandlerBase>> free = new Stack<List<HandlerBase>>();

        public List<HandlerBase> Spawn()
        {
            return free.Count > 0 ? free.Pop() : new List<HandlerBase>();
        }

        public void Despawn(List<HandlerBase> list)
        {
            list.Clear();
            free.Push(list);
        }
    }

    /// <summary>
    /// Ahead-of-time builds need each HandlerGroup instance named before use; the runtime here
    /// builds generic instances on demand, so nothing has to be kept.
    /// </summary>
    public static class HandlerTypeStorage
    {
        public static void Prepare<T>() where T : MessageCore
        {
        }
    }
}
