// Stand-in for Unity's coroutine types: Coroutine, yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal CoroutineWait m_Wait;
        internal int m_YieldFrame;
        internal double m_WaitUntil;
        internal AsyncOperation m_WaitOperation;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() {}
    }

    internal enum CoroutineWait
    {
        None,
        NextFrame,
        Seconds,
        EndOfFrame,
        FixedUpdate,
        Coroutine,
        AsyncOperation,
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() {}
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f)
                    m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait)
                    Reset();
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// <summary>
    /// An operation the engine finishes over the following frames. The stand-in finishes it when
    /// its work step says so (a scene load, a resource load, an unload).
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        // Returns true when the operation is finished; called once a frame by the player loop.
        internal Func<AsyncOperation, bool> m_Step;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }

        /// <summary>
        /// In this stub, progress stays at 0 until the operation is done and then jumps to 1,
        /// whereas Unity reports values in between while the operation runs.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                    value(this);
                else
                    m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_IsDone)
                return;
            m_IsDone = true;
            Action<AsyncOperation> handler = m_Completed;
            m_Completed = null;
            if (handler != null)
            {
                try { handler(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
