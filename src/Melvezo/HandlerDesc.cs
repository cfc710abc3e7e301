namespace Melvezo
{
    /// <summary>
    /// How one handler is registered: its order among the handlers of a type (lower runs first),
    /// how a chore handler keeps its coroutines, which dispatch kind it answers and whether it is
    /// removed after its first call.
    /// </summary>
    public struct HandlerDesc
    {
        public int Priority;
        public ChoreScheme Scheme;
        public DispatchKind Kind;
        public bool Once;
        public bool Debug;

        public static HandlerDesc From(HandlerPriority priority, ChoreScheme scheme, DispatchKind kind, bool once)
        {
            return From((int)priority, scheme, kind, once);
        }

        public static HandlerDesc From(int priority, ChoreScheme scheme, DispatchKind kind, bool once)
        {
            HandlerDesc desc;
            desc.Priority = priority;
            desc.Scheme = scheme;
            desc.Kind = kind;
            desc.Once = once;
            desc.Debug = false;
            return desc;
        }

        public override string ToString()
        {
            return Kind + "/" + Priority + "/" + Scheme + (Once ? "/Once" : string.Empty);
        }
    }

    /// <summary>
    /// Outcome of one dispatch: whether any handler ran, and whether a bool handler broke the chain
    /// by returning true.
    /// </summary>
    public struct HandleResult
    {
        public static readonly HandleResult NotHandled = new HandleResult();

        public bool IsHandled;
        public bool IsChainBreaked;
    }
}
