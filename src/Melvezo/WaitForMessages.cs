using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// 지정된 타입들 중, 하나의 메시지를 수신할 때까지 기다리는 IEnumerator.
    /// 복수개의 타입을 기다릴 수 있도록 제네릭 타입을 지원한다. 
    /// 기본 제네릭의 수만큼 다양하게 만들 수 있으나, 일단 2개와 3개만 제공.
    /// <para>yield return StartCoroutine(new WaitForMessages*********&lt;MessageClass1, MessageClass2&gt;());</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    /// <typeparam name="T1">메시지의 첫번째 타입</typeparam>
    /// <typeparam name="T2">메시지의 두번째 타입</typeparam>
    public
    class WaitForMessages<T1, T2> : WaitForEnumerator
    {
        /// <summary>
        /// 수신 완료된 첫번째 타입 메시지의 인스턴스.
        /// </summary>
        public T1 Msg1;
        /// <summary>
        /// 수신 완료된 두번째 타입 메시지의 인스턴스.
        /// </summary>
        public T2 Msg2;

        /// <summary>
        /// Filters are kept so the other handlers can be unregistered with the same filter they
        /// were registered with.
        /// </summary>
        object filter1;
        object filter2;
        Dispatcher dispatcher;

        public
        WaitForMessages()
            : this(null, null)
        {
        }

        public
        WaitForMessages(object filter1_, object filter2_)
        {
            filter1 = filter1_;
            filter2 = filter2_;

            dispatcher = Cord.GetCurrentDispatcher();
            // Both handlers are registered at once, and whichever type arrives first ends the
            // wait.
            dispatcher.RegisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch, true);
            dispatcher.RegisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch, true);
        }

        void
        Handler1(T1 msg)
        {
            Msg1 = msg;
            Finished = true;
            // The T2 handler is removed so a later T2 cannot overwrite the result. Msg2 stays at
            // its default and only Msg1 is meaningful.
            dispatcher.UnregisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch);
        }

        void
        Handler2(T2 msg)
        {
            Msg2 = msg;
            // Mirror of Handler1. Only Msg2 is meaningful after this.
            Finished = true;
            dispatcher.UnregisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch);
        }
    }

    /// <summary>
    /// 지정된 타입들 중 하나의 메시지를 수신할 때까지 기다리는 IEnumerator.
    /// 기본 클래스의 &lt;T1, T2&gt;만 지원하는 것을 3개로 확장.
    /// </summary>
    /// <typeparam name="T1">메시지의 첫번째 타입</typeparam>
    /// <typeparam name="T2">메시지의 두번째 타입</typeparam>
    /// <typeparam name="T3">메시지의 세번째 타입</typeparam>
    public
    class WaitForMessages<T1, T2, T3> : WaitForEnumerator
    {
        /// <summary>
        /// 수신 완료된 첫번째 타입 메시지의 인스턴스.
        /// </summary>
        public T1 Msg1;
        /// <summary>
        /// 수신 완료된 두번째 타입 메시지의 인스턴스.
        /// </summary>
        public T2 Msg2;
        /// <summary>
        /// 수신 완료된 세번째 타입 메시지의 인스턴스.
        /// </summary>
        public T3 Msg3;

        object filter1;
        object filter2;
        object filter3;
        Dispatcher dispatcher;

        public
        WaitForMessages()
            : this(null, null, null)
        {
        }

        public
        WaitForMessages(object filter1_, object filter2_, object filter3_)
        {
            filter1 = filter1_;
            filter2 = filter2_;
            filter3 = filter3_;

            dispatcher = Cord.GetCurrentDispatcher();
            // Same scheme as the two-type version. The first message of any type ends the wait,
            // and the other two handlers are removed.
            dispatcher.RegisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch, true);
            dispatcher.RegisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch, true);
            dispatcher.RegisterHandler<T3>(Handler3, filter3, HandlerPriority.Default, DispatchKind.Dispatch, true);
        }

        void
        Handler1(T1 msg)
        {
            Msg1 = msg;
            Finished = true;
            dispatcher.UnregisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch);
            dispatcher.UnregisterHandler<T3>(Handler3, filter3, HandlerPriority.Default, DispatchKind.Dispatch);
        }

        void
        Handler2(T2 msg)
        {
            Msg2 = msg;
            Finished = true;
            dispatcher.UnregisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch);
            dispatcher.UnregisterHandler<T3>(Handler3, filter3, HandlerPriority.Default, DispatchKind.Dispatch);
        }

        void
        Handler3(T3 msg)
        {
            Msg3 = msg;
            Finished = true;
            dispatcher.UnregisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch);
            dispatcher.UnregisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch);
        }
    }

    /// <summary>
    /// MessageCore의 파생 클래스들을 받기위한 IEnumerator.
    /// MessageCore로 타입이 한정되어 있으므로 어떤 타입이 호출된 것인지는
    /// isMessage 등을 이용해서 비교해야 한다. 
    /// </summary>
    public
    class WaitForMessages : IEnumerator
    {
        /// <summary>
        /// Holds the first message received. It stays null if the wait ended by timeout, in which
        /// case IsExpired is true.
        /// </summary>
        public MessageCore Message;

        List<Entry> entries = new List<Entry>();	// Task.End에서 coroutine이 끊기거나, MessageCore를 처리하여 완료될 경우 handler를 등록 해제해야 함으로 저장.

        bool finished;
        float expireTime;

        /// <summary>
        /// Type, filter and descriptor are stored together because Unregister needs the same values
        /// that Register was given.
        /// </summary>
        struct Entry
        {
            public System.Type Type;
            public object Filter;
            public HandlerDesc Desc;
        }

        /// <summary>
        /// Task.End() 되었을 때도, 결국 만료되었는지 확인하기 위해 타임아웃이 벗어났는지 확인할 수 있는 프로퍼티.
        /// </summary>
        public
        bool
            IsExpired
        {
            get;
            private set;
        }

        public
        WaitForMessages()
        {
        }

        /// <summary>
        /// 대기할 메시지의 타입과 필터, 우선순위를 설정해준다.
        /// </summary>
        /// <typeparam name="T">MessageCore를 상속한 타입의 T</typeparam>
        /// <param name="filter">필터는 DespatchTo를 사용할 경우 추가로 설정해주는 식별자이다.</param>
        /// <param name="priority">우선순위는 하나 이상의 listener를 갖을경우 우선순위를 갖는다 양의값이 높은 우선순위를 가진다.</param>
        public WaitForMessages Kind<T>(object filter = null, HandlerPriority priority = HandlerPriority.Default)
        {
            return Kind<T>(filter, (int)priority);
        }
        /// <summary>
        /// 대기할 메시지의 타입과 필터, 우선순위를 설정해준다.
        /// </summary>
        /// <typeparam name="T">MessageCore를 상속한 타입의 T</typeparam>
        /// <param name="filter">필터는 DespatchTo를 사용할 경우 추가로 설정해주는 식별자이다.</param>
        /// <param name="priority">우선순위는 하나 이상의 listener를 갖을경우 우선순위를 갖는다 양의값이 높은 우선순위를 가진다.</param>
        public WaitForMessages Kind<T>(object filter, int priority)
        {
            Entry entry;
            entry.Type = typeof(T);
            entry.Filter = filter;
            entry.Desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, DispatchKind.Dispatch, true);

            // Recorded before registering so UnregisterAll can remove it later.
            entries.Add(entry);

            var dispatcher = Cord.GetCurrentDispatcher();
            // Every kind shares one Handler, so the received type must be checked on Message
            // itself.
            dispatcher.Register(entry.Type, new System.Action<MessageCore>(Handler),
                           filter,
                           entry.Desc);
            return this;
        }

        /// <summary>
        /// 대기 시간을 설정한다.
        /// </summary>
        /// <param name="period">period만큼의 시간동안 대기한다.</param>
        public
            void
        Expire(float period)
        {
            // A period of 0 means no timeout, since an expireTime of 0 disables the check in
            // MoveNext. For example, TimeEx.Time 10 with period 5 expires at 15.
            expireTime = TimeEx.Time + period;
            if (period == 0)
                expireTime = 0;
        }

        private
            void
        Handler(MessageCore msg)
        {
            Message = msg;
            finished = true;

            // Handlers of the received type are skipped. Every other kind is unregistered and the
            // list is cleared.
            UnregisterAll(msg.GetType());
        }

        private
            void
        UnregisterAll(System.Type exceptType)
        {
            var dispatcher = Cord.GetCurrentDispatcher();
            for (int i = 0; i < entries.Count; ++i)
            {
                var entry = entries[i];
                if (entry.Type == exceptType) // 도달한 경우 해제 대상에서 제외
                    continue;

                // Each remaining kind is unregistered with its stored filter and descriptor.
                dispatcher.Unregister(entry.Type, new System.Action<MessageCore>(Handler), entry.Filter, entry.Desc);
            }
            // Clearing also drops the received type's entries, so a second call does nothing.
            entries.Clear();
        }

        #region yield interface

        public bool MoveNext()
        {
            // An expireTime of 0, whether never set or set by period 0, means waiting without a
            // timeout.
            if (0 < expireTime)
            {
                // 유효한 만료시간이 설정 되어 있는경우
                if (expireTime <= TimeEx.Time)
                {
                    finished = true;
                    IsExpired = true;
                    // null matches no entry type, so every handler is unregistered on timeout.
                    UnregisterAll(null);
                }
            }

            return !finished;
        }

        public void Reset()
        {
        }

        public object Current { get { return null; } }

        #endregion
    }
}
