/*
 * A UI component that, in Awake, registers its own handler methods with its Dispatcher and itself
 * with GameSystem, undoes both in OnDestroy, and exposes that Dispatcher through
 * IDispatcherHolder.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen
{
    public class MVUIPartBehaviour : UIBehaviour, IDispatcherHolder
    {
        public Melvezo.Dispatcher Dispatcher = new Melvezo.Dispatcher();               

        protected override void Awake()
        {
            Dispatcher.RegisterMethods(this);
            GameSystem.RegisterObject(this);
        }

        protected override void OnDestroy()
        {
            // Unregistering is skipped when GameSystem is not initialized, but Dispatcher.Cleanup
            // still runs either way.
            if (GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
            Dispatcher.Cleanup();
        }

        // Holder interface.
        Dispatcher IDispatcherHolder.Dispatcher { get { return Dispatcher; } }
    }
}
