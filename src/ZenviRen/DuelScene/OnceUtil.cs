using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Routines that wait between their steps (yield return a wait), run on the tween clock.
    /// </summary>
    public static class OnceUtil
    {
        /// <summary>
        /// A wait that a routine yields.
        /// </summary>
        public abstract class Coroutine
        {
            public abstract float Seconds { get; }
        }

        public class WaitForSeconds : Coroutine
        {
            readonly float seconds;

            public WaitForSeconds(float seconds)
            {
                this.seconds = seconds;
            }

            public override float Seconds => seconds;
        }

        /// <summary>
        /// Runs the routine's first step now and each later one when the wait before it is over (a
        /// null wait: the next frame).
        /// </summary>
        public static void Start(IEnumerator<Coroutine> routine)
        {
            if (!routine.MoveNext())
            {
                return;
            }

            var wait = routine.Current;
            DOVirtualEx.DelayedCallFix(wait != null ? wait.Seconds : 0f, () => Start(routine));
        }
    }
}
