/*
 * Base behaviour that connects a component to the framework's messaging. On its first Awake or
 * OnEnable it is injected into GameSystem and registers its handler methods with the global
 * dispatcher. If the same object has a DispatcherNodeComponent, it also registers with that node's
 * dispatcher. Dispatch and DispatchTo send through the node forwarder, and InnerDispatch sends
 * only to the local node dispatcher. Disabling does not unregister; only OnDestroy does.
 */
using UnityEngine;

namespace Melvezo
{
    public partial class UnityComponent : MonoBehaviour
    {
        //----------------------------------------------------------
        //   Interface method
        //----------------------------------------------------------
        public bool Dispatch(MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(null, msg, filter);
        }

        public bool DispatchTo(object receiver, MessageBase msg, object filter)
        {
            return nodeForwarder.Dispatch(receiver, msg, filter);
        }

        /// <summary>
        /// Returns false with a warning when the object has no node dispatcher.
        /// </summary>
        public bool InnerDispatch(MessageBase msg, object filter)
        {
            if (nodeDispatcher == null)
            {
                Debug.LogWarning("UnityComponent.InnerDispatch(): " +
                                 "No " + typeof(DispatcherNodeComponent).Name + " exists: " +
                                 transform.GetFullName());
                return false;
            }
            return nodeDispatcher.Dispatch(null, msg, filter);
        }

        //----------------------------------------------------------
        //   Native Message Methods
        //----------------------------------------------------------
        protected virtual void Awake()      { Initialize(); }
        protected virtual void OnEnable()   { Initialize(); }

        protected virtual void OnDestroy()  { Cleanup(); }

        //----------------------------------------------------------
        //   private method
        //----------------------------------------------------------
        void Initialize()
        {
            // OnEnable follows Awake on an active object, so this guard keeps handlers from being
            // registered twice.
            if (isInitialized)
                return;

            GameSystem.Inject(this);

            var nodeDispatchComp = GetComponent<DispatcherNodeComponent>();
            if (nodeDispatchComp != null)
                nodeDispatcher = nodeDispatchComp.Dispatcher;

            // Registered with true on the node dispatcher but false on the global one; Cleanup
            // unregisters with the same flags.
            if (nodeDispatcher != null)
                nodeDispatcher.RegisterMethods(this, null, true);

            GameSystem.Dispatcher.RegisterMethods(this, null, false);
            nodeForwarder.Setup(this);

            isInitialized = true;
        }

        void Cleanup()
        {
            if (isInitialized == false)
                return;

            // If GameSystem reports it is not initialized, unregistering and uninjecting are
            // skipped, but the flag is still reset.
            if (GameSystem.IsInitialized)
            {
                GameSystem.Dispatcher.UnregisterMethods(this, null, false);

                if (nodeDispatcher != null)
                    nodeDispatcher.UnregisterMethods(this, null, true);

                GameSystem.Uninject(this);
            }

            isInitialized = false;
        }
    }
} // namespace Melvezo
