/*
 * Runs the real program's start scene instead of TestHost's own setup. The constructor resets the
 * engine and GameSystem, invokes LoadStartScene from the example assembly by reflection, and steps
 * the engine until the Start state has finished its switch. Every StateSwitchComplete is appended
 * to completed, so a count above its earlier value marks a finished switch. SwitchAndWait relies
 * on that count and then checks both the announced state and CurrentState. Dispose cleans up in
 * the reverse order of the constructor.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Program.Tests.TestHost;

namespace Program.Tests.States
{
    /// <summary>
    /// The screens change through MVStateModule, as the bootstrap registers it from the
    /// start scene: each switch loads the state's scene and announces the state, and a state
    /// entered again gets the steps taken on its screen replayed.
    /// </summary>
    public class StateTests : IDisposable
    {
        /// <summary>
        /// Every switch-complete message in order; completed[0] is the Start state's.
        /// </summary>
        List<MVStateModule.StateSwitchComplete> completed = new List<MVStateModule.StateSwitchComplete>();
        MVStateModule states;

        public StateTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();

            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            // throwOnError is true, so a missing type fails the constructor; the engine is then
            // stepped until GameSystem reports it is initialized.
            RunUntil(() => GameSystem.IsInitialized);
            GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m));
            states = GameSystem.FindModule<MVStateModule>();
            // Start is the first completed switch, so each test begins with completed.Count == 1.
            RunUntil(() => states.CurrentState == MVStateModule.State.Start && completed.Count == 1);
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        void SwitchAndWait(MessageBase msg, MVStateModule.State state)
        {
            // The count is taken before dispatching, so a switch that completes during Dispatch is
            // still seen; if some other switch completes first, the asserts below fail.
            int count = completed.Count;
            msg.Dispatch();
            RunUntil(() => completed.Count > count);
            Assert.Equal(state, completed[completed.Count - 1].State);
            Assert.Equal(state, states.CurrentState);
        }

        [Fact]
        public void SwitchesToAnotherStateAndBackReplayingItsHistory()
        {
            Assert.Equal("StartScene", SceneManager.GetActiveScene().name);

            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);

            int tabOpened = 0;
            // The step is recorded on MainMenu and not run now, only when MainMenu is entered
            // again.
            new MVStateModule.AddHistory { Name = "Tab", Action = () => ++tabOpened }.Dispatch();

            SwitchAndWait(new MVStateModule.SwitchToShop { ShopType = "GemRecharge" }, MVStateModule.State.Shop);
            Assert.Equal("ShopScene", SceneManager.GetActiveScene().name);
            Assert.Equal(MVStateModule.State.MainMenu, completed[completed.Count - 1].PrevState);
            // Leaving MainMenu replays nothing.
            Assert.Equal(0, tabOpened);

            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            Assert.Equal(MVStateModule.State.Shop, states.PrevState);
            // Entering MainMenu again replays the Tab step once.
            Assert.Equal(1, tabOpened);

            // The tab closed: the step is gone.
            new MVStateModule.PopHistory().Dispatch();
            // With the step popped, going through Battle and back leaves tabOpened at 1.
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.Battle), MVStateModule.State.Battle);
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            Assert.Equal(1, tabOpened);
        }

        [Fact]
        public void HistoryIsKeptPerStateUntilCleared()
        {
            var replayed = new List<string>();
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            new MVStateModule.AddHistory { Name = "Popup", Action = () => replayed.Add("MainMenu Popup") }.Dispatch();
            SwitchAndWait(new MVStateModule.SwitchToWorldmap { InitialStageID = 100001 }, MVStateModule.State.Worldmap);
            new MVStateModule.AddHistory { Name = "Scroll", Action = () => replayed.Add("Worldmap Scroll 1") }.Dispatch();
            // Both steps share the name "Scroll" and both are kept, so a second step with the same
            // name does not replace the first.
            new MVStateModule.AddHistory { Name = "Scroll", Action = () => replayed.Add("Worldmap Scroll 2") }.Dispatch();

            // Each state replays only its own steps, in the order taken.
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            SwitchAndWait(new MVStateModule.SwitchToWorldmap(), MVStateModule.State.Worldmap);
            // Entering MainMenu replays its popup, then entering Worldmap replays both scrolls in
            // the order they were added.
            Assert.Equal(new[] { "MainMenu Popup", "Worldmap Scroll 1", "Worldmap Scroll 2" }, replayed);

            // A plain clear drops the current state's steps only; a forced one drops them all.
            new MVStateModule.ClearHistory().Dispatch();
            // The clear ran in Worldmap, so MainMenu replays its popup a second time and Worldmap
            // replays nothing.
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            SwitchAndWait(new MVStateModule.SwitchToWorldmap(), MVStateModule.State.Worldmap);
            Assert.Equal(new[] { "MainMenu Popup", "Worldmap Scroll 1", "Worldmap Scroll 2", "MainMenu Popup" }, replayed);

            new MVStateModule.ClearHistory { IsForce = true }.Dispatch();
            SwitchAndWait(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu), MVStateModule.State.MainMenu);
            // The forced clear also dropped MainMenu's step, so the count stays at 4.
            Assert.Equal(4, replayed.Count);
        }

        [Fact]
        public void ASceneLoadWithoutTransitionEffectRunsBothCallbacks()
        {
            int loaded = 0, transited = 0;
            new ZenviRen.Presentation.SceneTransition.TransitSceneMessage
            {
                NextSceneName = "MainMenuScene",
                TransitionType = ZenviRen.Presentation.Transition.EffectType.None,
                OnLoadComplete = () => ++loaded,
                OnTransitComplete = () => ++transited,
            }.Dispatch();

            // Only the transit callback is waited on; the load callback must already have run once
            // by then.
            RunUntil(() => transited == 1);
            Assert.Equal(1, loaded);
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ASwitchAskedDuringAnotherFollowsIt()
        {
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
            // The first switch is still in progress when Dispatch returns, so the next two
            // requests arrive during it.
            Assert.True(states.IsSwitching);
            new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
            new MVStateModule.SwitchToEventMode { StageGroupId = "Daily", IsDailyEvent = true }.Dispatch();

            // Three completions in all: Start, MainMenu, then EventMode with MainMenu as its
            // previous state, so the Battle request never completes in between.
            RunUntil(() => completed.Count == 3);
            Assert.Equal(MVStateModule.State.MainMenu, completed[1].State);
            Assert.Equal(MVStateModule.State.EventMode, completed[2].State);
            Assert.Equal(MVStateModule.State.MainMenu, completed[2].PrevState);
            Assert.Equal("EventModeScene", SceneManager.GetActiveScene().name);
            Assert.False(states.IsSwitching);
        }
    }
}
