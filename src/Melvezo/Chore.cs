using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// What a chore yields to say when it resumes (see WaitFor).
    /// </summary>
    public class ChoreInstruction
    {
        public static readonly ChoreInstruction Update = new ChoreInstruction(ChoreInstructionType.WaitForUpdate);
        public static readonly ChoreInstruction FixedUpdate = new ChoreInstruction(ChoreInstructionType.WaitForFixedUpdate);
        public static readonly ChoreInstruction OnDisplaying = new ChoreInstruction(ChoreInstructionType.WaitForOnDisplaying);
        public static readonly ChoreInstruction Exit = new ChoreInstruction(ChoreInstructionType.Exit);
        public static readonly ChoreInstruction Exitable = new ChoreInstruction(ChoreInstructionType.Exitable);

        public readonly ChoreInstructionType Type;
        public readonly float Seconds;

        public ChoreInstruction(ChoreInstructionType type, float seconds = 0f)
        {
            Type = type;
            Seconds = seconds;
        }
    }

    /// <summary>
    /// A coroutine run by GameSystem's frame calls. Execute runs it at once up to its first yield;
    /// after that it resumes on GameSystem.Update (null, WaitFor.Update, WaitFor.Seconds),
    /// BeginFixedUpdate (WaitFor.FixedUpdate) or OnDisplaying (WaitFor.OnDisplaying). A yielded
    /// IEnumerator runs nested until it ends; an AsyncOperation is waited for; any other engine
    /// instruction is handed to GameSystem.CoroutineProcessor and waited for. An exception ends
    /// the chore and is logged.
    /// </summary>
    public class Chore
    {
        enum State
        {
            Ready,
            Executing,
            Done,
            Canceled,
        }

        enum Wait
        {
            None,
            Update,
            FixedUpdate,
            OnDisplaying,
        }

        static List<Chore> updateChores = new List<Chore>();
        static List<Chore> fixedUpdateChores = new List<Chore>();
        static List<Chore> displayingChores = new List<Chore>();

        Func<IEnumerator> factory;
        IEnumerator routine;
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        State state = State.Ready;
        Wait wait = Wait.None;
        int run;
        float resumeTime;

        public bool IsExecuting { get { return state == State.Executing; } }
        public bool IsDone { get { return state == State.Done; } }
        public bool IsCanceled { get { return state == State.Canceled; } }

        /// <summary>
        /// Called once the chore has ended, done or canceled.
        /// </summary>
        public Action<Chore> OnFinished;

        Chore(Func<IEnumerator> factory, IEnumerator routine)
        {
            this.factory = factory;
            this.routine = routine;
        }

        //----------------------------------------------------------
        //   Creation
        //----------------------------------------------------------
        public static Chore Create(IEnumerator routine)
        {
            return new Chore(null, routine);
        }

        public static Chore Create(Func<IEnumerator> factory)
        {
            return new Chore(factory, null);
        }

        public static Chore Create<T1>(Func<T1, IEnumerator> func, T1 arg1)
        {
            return new Chore(() => func(arg1), null);
        }

        public static Chore Create<T1, T2>(Func<T1, T2, IEnumerator> func, T1 arg1, T2 arg2)
        {
            return new Chore(() => func(arg1, arg2), null);
        }

        public static Chore Create<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> func, T1 arg1, T2 arg2, T3 arg3)
        {
            return new Chore(() => func(arg1, arg2, arg3), null);
        }

        public static Chore Execute(IEnumerator routine) { return Create(routine).Execute(); }
        public static Chore Execute(Func<IEnumerator> factory) { return Create(factory).Execute(); }
        public static Chore Execute<T1>(Func<T1, IEnumerator> func, T1 arg1) { return Create(func, arg1).Execute(); }
        public static Chore Execute<T1, T2>(Func<T1, T2, IEnumerator> func, T1 arg1, T2 arg2) { return Create(func, arg1, arg2).Execute(); }
        public static Chore Execute<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> func, T1 arg1, T2 arg2, T3 arg3) { return Create(func, arg1, arg2, arg3).Execute(); }

        //----------------------------------------------------------
        //   Control
        //----------------------------------------------------------
        /// <summary>
        /// Starts the chore, or does nothing while it runs. A chore made from a method starts over
        /// from a fresh call each time; one made from an IEnumerator runs only once.
        /// </summary>
        public Chore Execute()
        {
            if (state == State.Executing)
                return this;

            IEnumerator start = null;
            if (factory != null)
                start = factory();
            else if (routine != null)
            {
                start = routine;
                routine = null;
            }

            stack.Clear();
            if (start == null)
            {
                Finish(State.Done);
                return this;
            }

            stack.Push(start);
            state = State.Executing;
            ++run;
            Step();
            return this;
        }

        /// <summary>
        /// Stops the chore where it waits. Code after its current yield never runs.
        /// </summary>
        public void Cancel()
        {
            if (state != State.Executing)
                return;
            Leave();
            stack.Clear();
            Finish(State.Canceled);
        }

        /// <summary>
        /// Stops a running chore and makes it ready to Execute again from the start.
        /// </summary>
        public void Reset()
        {
            Cancel();
            state = State.Ready;
        }

        //----------------------------------------------------------
        //   Frame calls (GameSystem)
        //----------------------------------------------------------
        public static void ProcessUpdate()
        {
            Process(updateChores, Wait.Update);
        }

        public static void ProcessFixedUpdate()
        {
            Process(fixedUpdateChores, Wait.FixedUpdate);
        }

        public static void ProcessOnDisplaying()
        {
            Process(displayingChores, Wait.OnDisplaying);
        }

        /// <summary>
        /// Drops every waiting chore, as when the game restarts.
        /// </summary>
        public static void CancelAll()
        {
            var all = new List<Chore>();
            all.AddRange(updateChores);
            all.AddRange(fixedUpdateChores);
            all.AddRange(displayingChores);
            for (int i = 0; i < all.Count; ++i)
                all[i].Cancel();
        }

        static void Process(List<Chore> list, Wait kind)
        {
            if (list.Count == 0)
                return;

            // Chores that start waiting during this pass resume on the next one.
            var current = list.ToArray();
            float now = TimeEx.Time;
            for (int i = 0; i < current.Length; ++i)
            {
                var chore = current[i];
                if (chore.state != State.Executing || chore.wait != kind)
                    continue;
                if (kind == Wait.Update && now < chore.resumeTime)
                    continue;
                chore.Leave();
                chore.Step();
            }
        }

        //----------------------------------------------------------
        //   Stepping
        //----------------------------------------------------------
        void Finish(State end)
        {
            state = end;
            if (OnFinished != null)
                OnFinished(this);
        }

        /// <summary>
        /// True while the chore's routine runs, between two waits.
        /// </summary>
        public bool IsStepping { get; private set; }

        void Step()
        {
            bool outer = !IsStepping;
            IsStepping = true;
            try
            {
                StepRoutine();
            }
            finally
            {
                if (outer)
                    IsStepping = false;
            }
        }

        void StepRoutine()
        {
            while (state == State.Executing)
            {
                if (stack.Count == 0)
                {
                    Finish(State.Done);
                    return;
                }

                var top = stack.Peek();
                int thisRun = run;
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    stack.Clear();
                    Finish(State.Canceled);
                    return;
                }

                // The routine may have cancelled or restarted its own chore.
                if (state != State.Executing || run != thisRun)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }

                if (Interpret(top.Current))
                    return;
            }
        }

        /// <summary>
        /// Returns true when the chore now waits.
        /// </summary>
        bool Interpret(object current)
        {
            if (current == null)
            {
                Enter(Wait.Update, 0f);
                return true;
            }

            var instruction = current as ChoreInstruction;
            if (instruction != null)
            {
                switch (instruction.Type)
                {
                    case ChoreInstructionType.WaitForFixedUpdate:
                        Enter(Wait.FixedUpdate, 0f);
                        return true;
                    case ChoreInstructionType.WaitForOnDisplaying:
                        Enter(Wait.OnDisplaying, 0f);
                        return true;
                    case ChoreInstructionType.WaitForSeconds:
                        Enter(Wait.Update, TimeEx.Time + instruction.Seconds);
                        return true;
                    case ChoreInstructionType.Exit:
                        stack.Clear();
                        Finish(State.Done);
                        return true;
                    default:
                        Enter(Wait.Update, 0f);
                        return true;
                }
            }

            var nested = current as IEnumerator;
            if (nested != null)
            {
                stack.Push(nested);
                return false;
            }

            var chore = current as Chore;
            if (chore != null)
            {
                stack.Push(WaitChore(chore));
                return false;
            }

            var operation = current as AsyncOperation;
            if (operation != null)
            {
                stack.Push(new WaitForAsyncOperation(operation));
                return false;
            }

            var processor = GameSystem.CoroutineProcessor;
            if (processor != null)
            {
                stack.Push(WaitEngine(processor, current));
                return false;
            }

            Enter(Wait.Update, 0f);
            return true;
        }

        static IEnumerator WaitChore(Chore chore)
        {
            while (chore.IsExecuting)
                yield return null;
        }

        static IEnumerator WaitEngine(MonoBehaviour processor, object instruction)
        {
            bool finished = false;
            processor.StartCoroutine(YieldOnce(instruction, () => finished = true));
            while (!finished && processor != null)
                yield return null;
        }

        static IEnumerator YieldOnce(object instruction, Action finished)
        {
            yield return instruction;
            finished();
        }

        void Enter(Wait kind, float time)
        {
            wait = kind;
            resumeTime = time;
            switch (kind)
            {
                case Wait.Update: updateChores.Add(this); break;
                case Wait.FixedUpdate: fixedUpdateChores.Add(this); break;
                case Wait.OnDisplaying: displayingChores.Add(this); break;
            }
        }

        void Leave()
        {
            switch (wait)
            {
                case Wait.Update: updateChores.Remove(this); break;
                case Wait.FixedUpdate: fixedUpdateChores.Remove(this); break;
                case Wait.OnDisplaying: displayingChores.Remove(this); break;
            }
            wait = Wait.None;
        }
    }

    public static class ChoreExtMethod
    {
        /// <summary>
        /// Cancel that accepts a chore never created.
        /// </summary>
        public static void SafeCancel(this Chore chore)
        {
            if (chore != null)
                chore.Cancel();
        }

        /// <summary>
        /// SafeCancel, except for a chore whose routine is running now: a chore that asks for
        /// its own cancel that way goes on.
        /// </summary>
        public static void CancelIfNotOnStack(this Chore chore)
        {
            if (chore != null && !chore.IsStepping)
                chore.Cancel();
        }
    }

    /// <summary>
    /// A flag a chore can wait on (WaitForAll, WaitForAny).
    /// </summary>
    public class ChoreSignal
    {
        public bool IsTriggered { get; protected set; }

        public void Trigger()
        {
            IsTriggered = true;
        }
    }

    /// <summary>
    /// A signal raised by the reply to a request, which it keeps.
    /// </summary>
    public class ChoreSignalReply<T> : ChoreSignal where T : RequestBase
    {
        public T Reply;

        public void Trigger(T reply)
        {
            Reply = reply;
            IsTriggered = true;
        }
    }
}
