// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent, whose listeners are invoked for real.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only runtime listeners are held, and none are serialized; Unity's event also keeps the
        /// calls set in the inspector and invokes them as well, which has no counterpart here.
        /// </summary>
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void AddListenerInternal(Delegate d)
        {
            if (d != null)
                m_Listeners.Add(d);
        }

        /// <summary>
        /// Only the first equal delegate is removed, so a listener added twice still fires once;
        /// Unity's RemoveListener drops every matching runtime call.
        /// </summary>
        internal void RemoveListenerInternal(Delegate d)
        {
            int index = m_Listeners.FindIndex(x => x.Equals(d));
            if (index >= 0)
                m_Listeners.RemoveAt(index);
        }

        // Listeners added or removed while invoking take effect on the next Invoke.
        internal void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in m_Listeners.ToArray())
                call(d);
        }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddListenerInternal(call); }
        public void RemoveListener(UnityAction call) { RemoveListenerInternal(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddListenerInternal(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveListenerInternal(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddListenerInternal(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveListenerInternal(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddListenerInternal(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveListenerInternal(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddListenerInternal(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveListenerInternal(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokeAll(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3)); }
    }
}
