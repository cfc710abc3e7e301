using System;
using System.Collections;

namespace Melvezo
{
    /// <summary>
    /// Deferred calls: work that must not run where it is asked for runs on a later update.
    /// </summary>
    public static class DPCModule
    {
        /// <summary>
        /// Calls action once delay seconds have passed, at the earliest on the next update.
        /// </summary>
        public static Chore Reserve(float delay, Action action)
        {
            return Chore.Execute(Call(delay, action));
        }

        static IEnumerator Call(float delay, Action action)
        {
            yield return WaitFor.Seconds(delay);
            action();
        }
    }
}
