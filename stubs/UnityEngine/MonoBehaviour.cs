// Stand-in for Unity's UnityEngine.MonoBehaviour: scripts the engine calls by name, and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_OnEnableCalled;
        [NonSerialized] internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            return EngineCore.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) { EngineCore.StopCoroutines(this, c => c.m_Root == routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                return;
            EngineCore.StopCoroutines(this, c => ReferenceEquals(c, routine));
        }

        public void StopAllCoroutines() { EngineCore.StopCoroutines(this, c => true); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) {}
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) {}
    }
}
