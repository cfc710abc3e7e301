/*
 * Drives a module's FSM<SlotState>, whose [FSM] methods named after a state are that state's
 * handlers. Registering the module sets up the FSM in Default, and a Press filtered "Slot" moves
 * it to Pushed. The test checks that only the current state's message handlers hear messages, that
 * filters still apply, that Update runs the current state's Updating handler, and that Cleanup
 * runs the end handler without its switch taking effect.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using Xunit;

namespace Program.Tests.Melvezo
{
    /// <summary>
    /// The state machine the duel scene's slot input and the comics book run on: a state's message
    /// handlers hear messages only while it is the current state.
    /// </summary>
    public class FSMTests : IDisposable
    {
        public class Press : MessageBase { }
        public class Release : MessageBase { }

        enum SlotState { Default, Pushed }

        class SlotInputModule : Module
        {
            public readonly List<string> Calls = new List<string>();
            public readonly FSM<SlotState> Fsm = new FSM<SlotState>();

            /// <summary>
            /// Setup runs at registration, which enters Default and runs its BeginState handler;
            /// that is why Default.Begin is logged right after RegisterModule.
            /// </summary>
            public override void OnRegistered() { Fsm.Setup(this, SlotState.Default); }

            [FSM] void Default(BeginState e) { Calls.Add("Default.Begin"); }

            [FSM]
            [Handler("Slot")]
            void Default(Press msg)
            {
                Calls.Add("Default.Press");
                // Pushed.Begin is logged before the next dispatch, and Default's Press handler is
                // no longer heard from then on.
                Fsm.SwitchTo(SlotState.Pushed);
            }

            [FSM] void Pushed(BeginState e) { Calls.Add("Pushed.Begin"); }
            [FSM] void Pushed(Updating e) { Calls.Add("Pushed.Update"); }

            [FSM]
            void Pushed(EndState e)
            {
                Calls.Add("Pushed.End");
                // At Cleanup with isSwitchPossibleAtEventCall false, this switch back to Default
                // doesn't happen, so the later Press finds no handler.
                Fsm.SwitchTo(SlotState.Default);
            }

            [FSM]
            [Handler("Slot")]
            void Pushed(Release msg) { Calls.Add("Pushed.Release"); }
        }

        public FSMTests()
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
        public void StateHandlersHearMessagesOnlyInTheirState()
        {
            var module = new SlotInputModule();
            GameSystem.RegisterModule(module);
            Assert.Equal(new[] { "Default.Begin" }, module.Calls);

            // Pushed's handler isn't registered yet, and the filter is kept.
            new Release().Dispatch("Slot");
            new Press().Dispatch("Other");
            Assert.Equal(new[] { "Default.Begin" }, module.Calls);

            new Press().Dispatch("Slot");
            Assert.Equal(SlotState.Pushed, module.Fsm.CurrentState);
            // Pushed has no Press handler, so this Press is ignored, while the Release is heard.
            new Press().Dispatch("Slot");
            new Release().Dispatch("Slot");
            // Runs Pushed's Updating handler once.
            module.Fsm.Update();
            Assert.Equal(new[] { "Default.Begin", "Default.Press", "Pushed.Begin", "Pushed.Release", "Pushed.Update" }, module.Calls);

            // At cleanup the state is left without letting its end handler switch on.
            module.Calls.Clear();
            module.Fsm.Cleanup(isSwitchPossibleAtEventCall: false);
            new Press().Dispatch("Slot");
            new Release().Dispatch("Slot");
            module.Fsm.Update();
            Assert.Equal(new[] { "Pushed.End" }, module.Calls);
        }
    }
}
