using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// What a chore yields to wait.
    /// </summary>
    public static class WaitFor
    {
        public static ChoreInstruction Update() { return ChoreInstruction.Update; }
        public static ChoreInstruction FixedUpdate() { return ChoreInstruction.FixedUpdate; }
        public static ChoreInstruction OnDisplaying() { return ChoreInstruction.OnDisplaying; }

        /// <summary>
        /// Game seconds (TimeEx.Time) from the yield.
        /// </summary>
        public static ChoreInstruction Seconds(float seconds)
        {
            return new ChoreInstruction(ChoreInstructionType.WaitForSeconds, seconds);
        }

        /// <summary>
        /// Game seconds counted from this call.
        /// </summary>
        public static WaitForGameSecond GameSeconds(float seconds)
        {
            return new WaitForGameSecond(seconds);
        }

        public static WaitForAsyncOperation Async(AsyncOperation operation)
        {
            return new WaitForAsyncOperation(operation);
        }

        /// <summary>
        /// The handler is registered now, so a message sent before the yield is caught too.
        /// </summary>
        public static WaitForMessage<T> Message<T>(object filter = null)
        {
            return new WaitForMessage<T>(filter);
        }

        public static WaitForMessages Messages()
        {
            return new WaitForMessages();
        }

        /// <summary>
        /// Sends the request now and waits for its reply. A request nobody handles ends the wait
        /// at once, with no reply.
        /// </summary>
        public static WaitForReply<T> Reply<T>(T req, object filter = null) where T : RequestBase
        {
            return new WaitForReply<T>(req, filter);
        }

        /// <summary>
        /// Runs a routine that ends with ChoreReturn.Return; the value is then in Value.
        /// </summary>
        public static ChoreReturnNode<T> Return<T>(IEnumerator<ChoreReturn<T>> routine)
        {
            return new ChoreReturnNode<T>(routine);
        }
    }

    /// <summary>
    /// A wait that ends when Finished is set.
    /// </summary>
    public abstract class WaitForEnumerator : IEnumerator
    {
        public bool Finished { get; protected set; }

        public virtual bool MoveNext()
        {
            return !Finished;
        }

        public void Reset()
        {
        }

        public object Current { get { return null; } }
    }

    public class WaitForReply<T> : WaitForEnumerator where T : RequestBase
    {
        public WaitForReply(T req, object filter)
        {
            if (!Cord.GetCurrentDispatcher().Request<T>(req, OnReply, filter))
                Finished = true;
        }

        void OnReply(T reply)
        {
            Finished = true;
        }
    }

    /// <summary>
    /// What a returning routine (IEnumerator of ChoreReturn) yields: Control to wait on something,
    /// Return to end with a value.
    /// </summary>
    public class ChoreReturn
    {
        public object Instruction;

        public static ChoreReturn Control(object instruction)
        {
            var ret = new ChoreReturn();
            ret.Instruction = instruction;
            return ret;
        }

        public static ChoreReturn<T> Return<T>(T value)
        {
            return new ChoreReturn<T>(value);
        }

        public static ChoreReturn<T> ReturnNull<T>()
        {
            return new ChoreReturn<T>(default(T));
        }
    }

    public struct ChoreReturn<T>
    {
        public bool IsReturn;
        public T Value;
        public object Instruction;

        public ChoreReturn(T value)
        {
            IsReturn = true;
            Value = value;
            Instruction = null;
        }

        public static implicit operator ChoreReturn<T>(ChoreReturn control)
        {
            var ret = new ChoreReturn<T>();
            ret.Instruction = control.Instruction;
            return ret;
        }
    }

    /// <summary>
    /// Runs a returning routine inside a chore: each Control is waited on, the first Return ends it
    /// and leaves its value in Value. A routine that ends without Return leaves the default.
    /// </summary>
    public class ChoreReturnNode<T> : IEnumerator
    {
        IEnumerator<ChoreReturn<T>> routine;
        object current;
        bool ended;

        public T Value;

        public ChoreReturnNode(IEnumerator<ChoreReturn<T>> routine)
        {
            this.routine = routine;
        }

        public bool MoveNext()
        {
            if (ended)
                return false;
            if (routine == null || !routine.MoveNext())
            {
                ended = true;
                return false;
            }
            var ret = routine.Current;
            if (ret.IsReturn)
            {
                Value = ret.Value;
                ended = true;
                return false;
            }
            current = ret.Instruction;
            return true;
        }

        public void Reset()
        {
        }

        public object Current { get { return current; } }

        public static implicit operator T(ChoreReturnNode<T> node)
        {
            return node.Value;
        }
    }
}
