namespace Melvezo
{
    /// <summary>
    /// The dispatch context of the running code: its dispatcher and queues. The main cord is the
    /// one GameSystem holds; messages pick a cord only with FrameworkOption.CordAwareDispatch.
    /// </summary>
    public class Cord
    {
        static Cord main = new Cord();

        public static Cord Current { get { return main; } }

        public static Dispatcher GetCurrentDispatcher()
        {
            return FrameworkOption.CordAwareDispatch ? Current.GetDispatcher() : GameSystem.Dispatcher;
        }

        public Dispatcher GetDispatcher() { return GameSystem.Dispatcher; }
        public DelayedMessageQueue GetDelayedQueue() { return GameSystem.DelayedMessageQueue; }
        public MessageBridgeQueue GetQueue() { return GameSystem.Queue; }
    }

    /// <summary>
    /// Framework switches fixed at build time.
    /// </summary>
    public static class FrameworkOption
    {
        /// <summary>
        /// Messages go through the current Cord instead of GameSystem's dispatcher.
        /// </summary>
        public static readonly bool CordAwareDispatch = false;

#if SUF_DEBUG
        public static readonly bool DebugMode = true;
#else
        public static readonly bool DebugMode = false;
#endif
    }
}
