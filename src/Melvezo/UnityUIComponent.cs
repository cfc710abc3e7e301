using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Melvezo
{
    /// <summary>
    /// Unity Behaviour에서 GUI 시스템을 쓰기위해 기본적으로 상속위한 클래스.
    /// UnityComponent와의 상속관계가 없는 별개의 클래스.
    /// </summary>
    public class UnityUIComponent : UIBehaviour
    {
        /// <summary>
        /// NonSerialized so the flag is never restored from serialized data, and every instance
        /// starts uninitialized.
        /// </summary>
        [NonSerialized]
        private  bool       isInitialized;
        // dispatch(Node)System
        private Dispatcher  nodeDispatcher;
        private NodeForwarder  nodeForwarder = new NodeForwarder();

        /// <summary>
        ///  메시지를 대상으로한 전달 수행.
        /// </summary>
        public
            bool
        Dispatch(MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(null, msg, filter);
        }

        /// <summary>
        ///  수신자를 대상으로한 메시지 전달 수행.
        /// </summary>
        public
            bool
        DispatchTo(object receiver, MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(receiver, msg, filter);
        }

        /// <summary>
        /// 자신내부의 수신자에게 메시지 전달.
        /// </summary>
        public
            bool
        InnerDispatch(MessageBase msg, object filter)
        {
            // Without a DispatcherNodeComponent on this object there is no inner dispatcher, so
            // the call only warns and returns false.
            if (nodeDispatcher == null)
            {
                Debug.LogWarning("UnityComponent.InnerDispatch(): No DispatcherNodeComponent exists: " + transform.GetFullName());
                return false;
            }
            return nodeDispatcher.Dispatch(null, msg, filter);
        }

        #region UnityEngine

        protected override void Awake()
        {
            Initialize();
        }

        protected override void OnEnable()
        {
            // 만약 무엇인가 초기화 된 상태이고 OnDestroy에서 Cleanup 했다면 OnEnable은 필요하지 않다.
            Initialize();
        }

        protected override void OnDestroy()
        {
            Cleanup();
        }

        #endregion

        // 한번만 Setup
        void Initialize()
        {
            // Awake and OnEnable both call this, and the flag makes the second call do nothing.
            if (isInitialized)
                return;

            GameSystem.Inject(this);

            var dispatcherNode = GetComponent<DispatcherNodeComponent>();
            if (dispatcherNode != null)
            {
                nodeDispatcher = dispatcherNode.Dispatcher;
            }
            if (nodeDispatcher != null)
            {
                // Methods are registered on the node dispatcher before the global one. Cleanup
                // removes them in the reverse order.
                nodeDispatcher.RegisterMethods(this, null, true);
            }
            GameSystem.Dispatcher.RegisterMethods(this, null, false); // 메시지 자동연결
            // The forwarder resolves its dispatcher on first use, so Setup only records the owner.
            nodeForwarder.Setup(this);

            isInitialized = true;
        }

        // 파괴 또는 disable 되면서 메시지 연결을 모두 제거
        void Cleanup()
        {
            if (!isInitialized)
                return;

            // When GameSystem is already shut down, unregistering is skipped but the flag is still
            // reset.
            if (GameSystem.IsInitialized)
            {
                GameSystem.Dispatcher.UnregisterMethods(this, null, false);
                if (nodeDispatcher != null)
                {
                    nodeDispatcher.UnregisterMethods(this, null, true);
                }

                GameSystem.Uninject(this);
            }

            isInitialized = false;
        }
    }
}
