using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 대상 노드로의 메시지전달을 수행할 수 있는 기능을 제공하는 클래스.
    /// </summary>
    public partial class NodeForwarder
    {
        // dispatch(Node)System
        Component   owner;

        // 돌려줄때 캐싱해둔다.
        bool        isCached;
        /// <summary>
        /// Cached dispatcher, resolved on the first dispatch after Setup and kept until Setup is
        /// called again.
        /// </summary>
        Dispatcher  dispatcher;

        /// <summary>
        /// 초기화된 경우 true.
        /// </summary>
        public bool IsInitialized { get { return owner != null; } }

        /// <summary>
        /// NodeForwarder 초기화 처리.
        /// </summary>
        public void Setup(Component owner_)
        {
            owner = owner_;
            isCached = false;
        }

        /// <summary>
        /// NodeForwarder를 사용해서 대상에게 메시지를 전달한다.
        /// </summary>
        public bool Dispatch(object receiver, MessageBase msg, object filter)
        {
            var dispatcher = GetDispatcher();
            return dispatcher.Dispatch(receiver, msg, filter);
        }

        /// <summary>
        /// 메시지를 전달받을 대상을 돌려준다.
        /// </summary>
        public
        Transform GetTargetNode(bool useCached = true)
        {
            // Called for its caching side effect, which fills forwardCompo.
            GetDispatcher();
            return (forwardCompo != null) ? forwardCompo.GetTargetNode(useCached) : null;
        }

        Dispatcher GetDispatcher()
        {
            if (!IsInitialized)
            {
                Debug.LogError("NodeForwarder.GetDispatcher(): Not setuped. Invoke Setup() before use.");
                // Before Setup, dispatching logs an error and falls back to the global dispatcher
                // instead of failing.
                return GameSystem.Dispatcher;
            }

            // The NodeForwardComponent is looked up only once. A component added or removed later
            // is not seen until Setup runs again.
            if (!isCached)
            {
                // 캐싱한다.
                forwardCompo = owner.GetComponent<NodeForwardComponent>();
                if (forwardCompo != null)
                {
                    dispatcher = forwardCompo.GetDispatcher(true);
                }
                else
                {
                    // Without a NodeForwardComponent on the owner, messages go through the global
                    // dispatcher.
                    dispatcher = GameSystem.Dispatcher;
                }
                isCached = true;
            }
            return dispatcher;
        }
    }

}
