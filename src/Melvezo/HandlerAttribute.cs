using System;

namespace Melvezo
{
    /// <summary>
    /// Marks a method that Dispatcher.RegisterMethods registers for the message type of its one
    /// parameter. The string is the filter, so [Handler("MainMenu/Battle")] sees only messages
    /// dispatched with that filter; without one the handler sees every message of the type.
    /// Local handlers are registered only with a node's own dispatcher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class HandlerAttribute : Attribute
    {
        public HandlerDesc Desc;
        public object Filter;
        /// <summary>
        /// The filter is the registering object itself (or its type for a static method).
        /// </summary>
        public bool HasThisFilter;
        /// <summary>
        /// The filter is the one passed to RegisterMethods, even when that is null.
        /// </summary>
        public bool HasOverrideFilter;
        public bool Local { get; set; }

        public HandlerAttribute()
            : this(null, HandlerPriority.Default)
        {
        }

        public HandlerAttribute(string name)
            : this(name, HandlerPriority.Default)
        {
        }

        public HandlerAttribute(HandlerPriority priority)
            : this(null, priority)
        {
        }

        public HandlerAttribute(Filter filter, HandlerPriority priority = HandlerPriority.Default)
            : this(null, priority)
        {
            HasThisFilter = filter == Melvezo.Filter.This;
            HasOverrideFilter = filter == Melvezo.Filter.Override;
        }

        public HandlerAttribute(string name, HandlerPriority priority)
        {
            Filter = name;
            Desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, Kind, false);
        }

        protected virtual DispatchKind Kind { get { return DispatchKind.Dispatch; } }
    }

    /// <summary>
    /// Answers requests of its parameter's type (Request kind). The handler replies through
    /// req.Reply(), now or later from a chore.
    /// </summary>
    public class RequestHandlerAttribute : HandlerAttribute
    {
        public RequestHandlerAttribute() { }

        protected override DispatchKind Kind { get { return DispatchKind.Request; } }
    }

    /// <summary>
    /// Receives replies (Reply kind). Without a filter it is registered under the object itself,
    /// so it gets the replies to requests sent with that object as replyAs.
    /// </summary>
    public class ReplyHandlerAttribute : HandlerAttribute
    {
        public ReplyHandlerAttribute() { }

        protected override DispatchKind Kind { get { return DispatchKind.Reply; } }
    }

    /// <summary>
    /// State handler of an FSM, called by the FSM rather than by the dispatcher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FSMAttribute : Attribute
    {
    }
}
