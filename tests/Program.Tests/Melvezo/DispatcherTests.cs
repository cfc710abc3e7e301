/*
 * Checks the Melvezo dispatcher through GameSystem: delivery by exact message type, ordering by
 * priority and filter, chain queries that stop at the first true, request replies, delayed
 * dispatch, and handlers bound from attributes on plain objects and modules. The constructor
 * resets the engine host and starts a fresh GameSystem, and Dispose tears both down, so handlers
 * registered in one test can't reach the next. xUnit makes a new instance for each test, so calls
 * starts empty every time.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using Xunit;

namespace Program.Tests.Melvezo
{
    /// <summary>
    /// The dispatching rules the game's modules rest on, through GameSystem's dispatcher.
    /// </summary>
    public class DispatcherTests : IDisposable
    {
        public class BaseMessage : MessageBase { }
        public class DerivedMessage : BaseMessage { }
        /// <summary>
        /// Answer is the field a chain handler fills to answer the query.
        /// </summary>
        public class AskQuery : QueryBase { [QueryReply] public string Answer; }
        /// <summary>
        /// Value is the field a request handler fills before calling Reply.
        /// </summary>
        public class LoadRequest : RequestBase { [Reply] public int Value; }
        public class Tick : MessageBase { }

        /// <summary>
        /// Each handler appends a label here, so the tests can compare both which handlers ran and
        /// in what order.
        /// </summary>
        readonly List<string> calls = new List<string>();

        public DispatcherTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        [Fact]
        public void RoutesByExactTypeOnly()
        {
            GameSystem.Dispatcher.RegisterHandler<BaseMessage>(m => calls.Add("base"));
            GameSystem.Dispatcher.RegisterHandler<DerivedMessage>(m => calls.Add("derived"));

            // Only the DerivedMessage handler runs: a handler registered for the base type doesn't
            // hear derived messages.
            Assert.True(new DerivedMessage().Dispatch());
            Assert.Equal(new[] { "derived" }, calls);

            calls.Clear();
            Assert.True(new BaseMessage().Dispatch());
            Assert.Equal(new[] { "base" }, calls);
        }

        [Fact]
        public void RunsByPriorityAndFilter()
        {
            var d = GameSystem.Dispatcher;
            // Handlers run Early, then Default, then Late. A filtered handler runs only for a
            // dispatch with that filter, while unfiltered ones run for any dispatch, so "Button"
            // yields button-early, default, late and a plain dispatch yields default, late.
            d.RegisterHandler<Tick>(m => calls.Add("late"), null, HandlerPriority.Late);
            d.RegisterHandler<Tick>(m => calls.Add("button-early"), "Button", HandlerPriority.Early);
            d.RegisterHandler<Tick>(m => calls.Add("default"));
            d.RegisterHandler<Tick>(m => calls.Add("other"), "Other");

            new Tick().Dispatch("Button");
            Assert.Equal(new[] { "button-early", "default", "late" }, calls);

            calls.Clear();
            new Tick().Dispatch();
            Assert.Equal(new[] { "default", "late" }, calls);
        }

        [Fact]
        public void QueryStopsAtTheHandlerThatAnswers()
        {
            var d = GameSystem.Dispatcher;
            var query = new AskQuery();
            // With no chain handler registered, Query reports false.
            Assert.False(query.Query());

            // This handler returns false, so the chain goes on to the Default one, whose true ends
            // it; the Late handler never runs and Answer stays "yes".
            d.RegisterChainHandler<AskQuery>(q => { calls.Add("first"); return false; }, null, HandlerPriority.Early);
            d.RegisterChainHandler<AskQuery>(q => { calls.Add("answer"); q.Answer = "yes"; return true; });
            d.RegisterChainHandler<AskQuery>(q => { calls.Add("after"); q.Answer = "no"; return true; }, null, HandlerPriority.Late);

            Assert.True(query.Query());
            Assert.Equal("yes", query.Answer);
            Assert.Equal(new[] { "first", "answer" }, calls);
        }

        [Fact]
        public void ReplyReachesItsRequesterOnce()
        {
            var d = GameSystem.Dispatcher;
            var unanswered = new LoadRequest();
            // With no request handler, Request returns false, and a later Reply on the same
            // request still never calls its callback.
            Assert.False(unanswered.Request<LoadRequest>(r => calls.Add("never")));
            unanswered.Reply();
            Assert.Empty(calls);

            // The handler replies twice; only the first reply reaches the requester, and only the
            // requester of that request.
            d.RegisterHandler<LoadRequest>(r => { r.Value = 7; r.Reply(); r.Value = 8; r.Reply(); }, null, HandlerPriority.Default, DispatchKind.Request);
            var first = new LoadRequest();
            var second = new LoadRequest();
            Assert.True(first.Request<LoadRequest>(r => calls.Add("first:" + r.Value)));
            Assert.True(second.Request<LoadRequest>(r => calls.Add("second:" + r.Value)));
            // Each requester sees 7 from the first Reply; the second Reply, carrying 8, reaches no
            // callback.
            Assert.Equal(new[] { "first:7", "second:7" }, calls);
        }

        [Fact]
        public void DelayedMessageWaitsForItsTime()
        {
            GameSystem.Dispatcher.RegisterHandler<Tick>(m => calls.Add("tick@" + Time.time.ToString("F2")));
            // One frame first, so sent is read from a running clock.
            EngineHost.Frame();
            float sent = Time.time;
            new Tick().DelayedDispatch(0.1f);

            // An update straight after DelayedDispatch(0.1f) doesn't deliver yet.
            GameSystem.Update();
            Assert.Empty(calls);

            // The 1e-4 margin keeps float rounding from counting the last frame before 0.1 s as
            // already due; each update inside the loop must still deliver nothing.
            while (Time.time < sent + 0.1f - 1e-4f)
            {
                GameSystem.Update();
                Assert.Empty(calls);
                EngineHost.Frame();
            }
            GameSystem.Update();
            // The second update proves the message is delivered once and not again.
            GameSystem.Update();
            Assert.Single(calls);
        }

        class Listener
        {
            public List<string> Seen = new List<string>();

            [Handler]
            void OnTick(Tick msg) { Seen.Add("any"); }

            [Handler("Button")]
            void OnButton(Tick msg) { Seen.Add("button"); }
        }

        class CounterModule : Module
        {
            public int Count;
            [Handler]
            void OnTick(Tick msg) { ++Count; }
        }

        class UserModule : Module
        {
            /// <summary>
            /// Set by GameSystem when this module is registered, from the CounterModule registered
            /// before it.
            /// </summary>
            [Injection] public CounterModule Counter = null;
        }

        [Fact]
        public void AttributeHandlersAreBoundThroughGameSystem()
        {
            var listener = new Listener();
            GameSystem.RegisterObject(listener);
            new Tick().Dispatch("Button");
            new Tick().Dispatch();
            // Dispatch("Button") reaches both OnTick and OnButton; the plain dispatch reaches only
            // OnTick.
            Assert.Equal(new[] { "any", "button", "any" }, listener.Seen);

            var counter = new CounterModule();
            var user = new UserModule();
            GameSystem.RegisterModule(counter);
            GameSystem.RegisterModule(user);
            Assert.Same(counter, user.Counter);
            Assert.Same(counter, GameSystem.FindModule<CounterModule>());
            // This dispatch makes counter.Count 1.
            new Tick().Dispatch();

            GameSystem.UnregisterObject(listener);
            GameSystem.UnregisterModule(counter);
            listener.Seen.Clear();
            new Tick().Dispatch();
            Assert.Empty(listener.Seen);
            // The dispatch after unregistering isn't counted, so Count stays at the 1 from before.
            Assert.Equal(1, counter.Count);
            Assert.Null(GameSystem.FindModule<CounterModule>());
        }
    }
}
