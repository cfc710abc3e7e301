/*
 * Provides coroutine waits that end once Unity's scaled game time reaches a deadline of Time.time
 * plus a delay. WaitForGameSecond fixes its deadline when constructed, while
 * WaitForGameSecondPooled takes one from Spawn and returns itself to a shared pool as soon as its
 * wait ends.
 */
using System.Collections;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 지정된 시간을 기다리는 IEnumerator.
    /// <para>yield return StartCoroutine(new WaitForGameSecond(30));</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    public
    class WaitForGameSecond : IEnumerator
    {
        float expireTime;

        public
        WaitForGameSecond(float delay)
        {
            expireTime = Time.time + delay;
        }

        #	region	yield interface

        public
            bool
        MoveNext()
        {
            // Example: built at Time.time 10 with delay 30, this stays true until time reaches 40;
            // a zero or negative delay ends on the first check.
            return (Time.time < expireTime);
        }

        public
            void
        Reset()
        {
        }

        public
            object
        Current
        {
            get { return null; }
        }

        #	endregion	// yield interface
    }

    public class WaitForGameSecondPooled : IEnumerator
    {
        private static Pool<WaitForGameSecondPooled> pool = new Pool<WaitForGameSecondPooled>();

        public float ExpireTime;

        public WaitForGameSecondPooled() { }

        #region yield interface

        public bool MoveNext()
        {
            bool result = Time.time < ExpireTime;

            // The object is back in the pool before MoveNext returns false, so callers must drop
            // their reference at that point.
            if (!result)
                pool.Despawn(this);

            return result;
        }

        public void Reset()
        {
        }

        public object Current { get { return null; } }

        #endregion

        public static WaitForGameSecondPooled Spawn(float delay)
        {
            WaitForGameSecondPooled waitObj = pool.Spawn();
            // Overwritten on every Spawn, so a recycled instance never keeps an earlier deadline.
            waitObj.ExpireTime = Time.time + delay;
            return waitObj;
        }

    }
}
