using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Base of components that turn engine callbacks into messages. A message goes to
    /// MessageReceiver when one is set, else to every handler; EventName, when set, is the filter.
    /// </summary>
    public class UnityAssistantBase : MonoBehaviour
    {
        static List<UnityAssistantBase> buffer = new List<UnityAssistantBase>();

        [HideInInspector]
        public object MessageReceiver;
        public string EventName;

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Sets the receiver of every T on the component's object; false when there is none.
        /// </summary>
        protected static bool SetReceiver<T>(Component compo, object receiver) where T : UnityAssistantBase
        {
            buffer.Clear();
            compo.GetComponents<UnityAssistantBase>(buffer);
            bool found = false;
            foreach (var item in buffer)
            {
                if (item is T)
                {
                    item.MessageReceiver = receiver;
                    found = true;
                }
            }
            buffer.Clear();
            return found;
        }

        protected bool Deliver(MessageBase msg)
        {
            object filter = EventName.IsNullOrEmpty() ? null : EventName;
            if (MessageReceiver != null)
                return msg.DispatchTo(MessageReceiver, filter);
            return msg.Dispatch(filter);
        }
    }

    /// <summary>
    /// A dispatcher of its own for the components on one object (see UnityComponent.InnerDispatch).
    /// </summary>
    public class DispatcherNodeComponent : MonoBehaviour, IDispatcherHolder
    {
        Dispatcher dispatcher = new Dispatcher();

        public Dispatcher Dispatcher { get { return dispatcher; } }

        void OnDestroy()
        {
            dispatcher.Cleanup();
        }
    }

    /// <summary>
    /// Sends the messages of the components on its object to the nearest DispatcherNodeComponent
    /// at or above it, or to GameSystem's dispatcher when there is none.
    /// </summary>
    public class NodeForwardComponent : MonoBehaviour
    {
        DispatcherNodeComponent cachedNode;
        bool isCached;

        public Dispatcher GetDispatcher(bool useCached)
        {
            var node = FindNode(useCached);
            return node != null ? node.Dispatcher : GameSystem.Dispatcher;
        }

        public Transform GetTargetNode(bool useCached)
        {
            var node = FindNode(useCached);
            return node != null ? node.transform : null;
        }

        DispatcherNodeComponent FindNode(bool useCached)
        {
            if (useCached && isCached)
                return cachedNode;
            cachedNode = GetComponentInParent<DispatcherNodeComponent>();
            isCached = true;
            return cachedNode;
        }
    }
}
