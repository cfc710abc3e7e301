using System.Collections;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// 지정된 signals List의 모든 ChoreSignalReply.IsTriggered를 기다리는 IEnumerator.
    /// WaitForAsyncTask.yield = new ChoreCountdown().Fire() 로 사용.
    /// <para>yield return StartCoroutine(new WaitForAll(... params));</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    public
    class WaitForAll<TSignal> : WaitForEnumerator
        where TSignal : ChoreSignal
    {
        public List<TSignal> Signals;

		public WaitForAll(List<TSignal> signals)
		{
			Signals = signals;
		}

		public WaitForAll(params TSignal[] signals)
		{
            // The params array is copied into a new list. The other constructor keeps the caller's
            // list itself, so later changes to that list are seen.
            Signals = System.Linq.Enumerable.ToList<TSignal>(signals);
		}

        public override
            bool
        MoveNext()
        {
            // An empty list finishes on the first step, since no signal is left untriggered.
            for (int i = 0; i < Signals.Count; ++i)
            {
                var signal = Signals[i];
                if (!signal.IsTriggered)
                    return true;
            }

            return false; // 모든 signal이 IsTriggered
        }
    }
}
