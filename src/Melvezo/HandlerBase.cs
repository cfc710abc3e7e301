using System;
using System.Collections;
using System.Reflection;

namespace Melvezo
{
    /// <summary>
    /// One registered handler of a HandlerGroup. Removed is set when it leaves the group, so a
    /// dispatch already walking a copy of the list skips it.
    /// </summary>
    public abstract class HandlerBase
    {
        public Delegate Delegate;
        public object Filter;
        public HandlerDesc Desc;
        public bool Removed;
        /// <summary>
        /// Registration order, which keeps handlers of equal priority in the order they came.
        /// </summary>
        public long Serial;

        public object Target { get { return Delegate.Target; } }
        public MethodInfo Method { get { return Delegate.Method; } }

        public bool Matches(DelegateInfo info)
        {
            return info.Matches(Delegate.Target, Delegate.Method);
        }

        public bool Matches(Delegate dg)
        {
            return ReferenceEquals(Delegate.Target, dg.Target) && DelegateInfo.SameMethod(Delegate.Method, dg.Method);
        }

        /// <summary>
        /// Returns true when the handler breaks the chain.
        /// </summary>
        public abstract bool Invoke(MessageCore msg);

        public string Dump()
        {
            var target = Delegate.Target;
            return string.Format("{0}.{1} ({2}) Filter: {3}",
                                 target != null ? target.GetType().Name : Delegate.Method.DeclaringType.Name,
                                 Delegate.Method.Name, Desc, Filter ?? "null");
        }
    }

    /// <summary>
    /// void handler: runs and lets the chain go on.
    /// </summary>
    public class ActionHandler<T> : HandlerBase where T : MessageCore
    {
        Action<T> action;

        public ActionHandler(Action<T> action)
        {
            this.action = action;
            Delegate = action;
        }

        public override bool Invoke(MessageCore msg)
        {
            action((T)msg);
            return false;
        }
    }

    /// <summary>
    /// bool handler: true breaks the chain, so later handlers do not see the message.
    /// </summary>
    public class ChainHandler<T> : HandlerBase where T : MessageCore
    {
        Func<T, bool> func;

        public ChainHandler(Func<T, bool> func)
        {
            this.func = func;
            Delegate = func;
        }

        public override bool Invoke(MessageCore msg)
        {
            return func((T)msg);
        }
    }

    /// <summary>
    /// IEnumerator handler: each message starts a chore. The Single schemes keep one chore per
    /// handler and cancel the one still running when the next message comes.
    /// </summary>
    public class ChoreHandler<T> : HandlerBase where T : MessageCore
    {
        Func<T, IEnumerator> func;
        Chore running;

        public ChoreHandler(Func<T, IEnumerator> func)
        {
            this.func = func;
            Delegate = func;
        }

        public override bool Invoke(MessageCore msg)
        {
            IEnumerator routine = func((T)msg);
            if (routine == null)
                return false;

            switch (Desc.Scheme)
            {
                case ChoreScheme.Single:
                case ChoreScheme.SingleManaged:
                case ChoreScheme.SingleReboot:
                case ChoreScheme.SingleRebootManaged:
                    if (running != null && running.IsExecuting)
                        running.Cancel();
                    running = Chore.Execute(routine);
                    break;
                default:
                    Chore.Execute(routine);
                    break;
            }
            return false;
        }
    }
}
