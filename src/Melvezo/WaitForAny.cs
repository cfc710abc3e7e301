using System.Collections;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// 지정된 signals list 중 하나의 ChoreSignalReply.IsTriggered를 기다리는 IEnumerator.
    /// WaitForAsyncTask.yield = new WaitForAny():new ChoreCountdown().Fire() 로 사용.
    /// <para>yield return StartCoroutine(new WaitForAny(... params));</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    public
    class WaitForAny<TSignal> : WaitForEnumerator
        where TSignal : ChoreSignal
	{
        public List<TSignal> Signals;

        public TSignal TriggeredSignal;

        public WaitForAny(List<TSignal> signals)
		{
			Signals = signals;
		}

		public WaitForAny(params TSignal[] signals)
		{
            Signals = System.Linq.Enumerable.ToList<TSignal>(signals);
		}

        public override
            bool
        MoveNext()
        {
			// An empty list never finishes: no signal can trigger, so this yields forever.
			for (int i = 0; i < Signals.Count; ++i)
			{
				var signal = Signals[i];
				if (signal.IsTriggered)
                {
                    // The first triggered signal in list order is kept, even if several triggered
                    // in the same frame.
                    TriggeredSignal = Signals[i]; // 반환값이 있는 경우 기록.
                    return false;
                }
			}

			return true;
        }

        /// <summary>
        /// 실행된 시그널이 ChoreSignal을 상속했다면 캐스팅하여 돌려준다. 
        /// </summary>
        public 
            T 
        GetTriggered<T>()
            where T:ChoreSignal
        {
            return TriggeredSignal as T;
        }

        /// <summary>
        /// 실행된 시그널이 ChoreSignalReply를 상속했다면 캐스팅하여 돌려준다. 
        /// </summary>
        public
            ChoreSignalReply<T>
        GetTriggeredReply<T>()
            where T : RequestBase
        {
            // Returns null when nothing has triggered yet or when the triggered signal is not a
            // ChoreSignalReply<T>.
            return TriggeredSignal as ChoreSignalReply<T>;
        }
    }
}
