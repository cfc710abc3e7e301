using System.Collections;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 지정된 타입의 메시지를 수신할 때까지 기다리는 IEnumerator.
    /// <para>yield return StartCoroutine(new WaitForMessage*********&lt;MessageClass&gt;());</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    /// <typeparam name="T">메시지의 타입을 지정한다.</typeparam>
    public
    class WaitForMessage<T> : WaitForEnumerator
    {
        /// <summary>
        /// 수신 완료된 메시지의 인스턴스.
        /// </summary>
        public T Msg;

        public
        WaitForMessage()
            : this(null, HandlerPriority.Default)
        {
        }

        public
        WaitForMessage(object filter)
            : this(filter, HandlerPriority.Default)
        {
        }

        public
        WaitForMessage(object filter, HandlerPriority priority)
            : this(filter, (int)priority)
        {
        }

        public
        WaitForMessage(object filter, int priority)
        {
            // The handler is registered with whatever dispatcher is current when this object is
            // built, not when it is first yielded.
            var dispatcher = Cord.GetCurrentDispatcher();
            dispatcher.Register(typeof(T), new System.Action<T>(Handler),
                           filter,
                           HandlerDesc.From(priority, ChoreScheme.MultipleManaged, DispatchKind.Dispatch, true));
        }

        private
            void
        Handler(T msg)
        {
            // Msg is set before Finished, so code resuming after the wait can already read it.
            Msg = msg;
            Finished = true;
        }
    }

}
