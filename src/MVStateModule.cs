using System;
using System.Collections;
using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZenviRen.DeckEditor;

/// <summary>
/// The game's screens. Each state has its scene and its modules (MVStateModule.States.cs); a
/// switch drops the modules of the state left, loads the next state's scene, registers its
/// modules, replays the history kept for it and sends StateSwitchComplete. The program starts in
/// Start, whose scene is already loaded.
/// </summary>
public partial class MVStateModule : Module
{
    public enum State
    {
        None,
        Start,
        Registration,
        Reconnect,
        MainMenu,
        Battle,
        DeckEditor,
        ContentsDeckEditor,
        Shop,
        Guild,
        Friend,
        CardBook,
        Decompose,
        Worldmap,
        CampaignComics,
        Duel,
        DuelResult,
        RankResult,
        LabArenaResult,
        SpecialMission,
        SpecialMissionIntro,
        Operation,
        Infinity,
        EventMode,
        Laboratory,
        Matching,
        RankStandby,
        ArenaPreparation,
        Roguelike,
    }

    #region Messages

    public class SwitchToState : MessageBase
    {
        public State State;

        public SwitchToState(State state)
        {
            State = state;
        }
    }

    /// <summary>
    /// Sent once the next state's modules are registered and its scene is shown; filtered by the
    /// state's name as well.
    /// </summary>
    public class StateSwitchComplete : MessageBase
    {
        public State State;
        public State PrevState;
    }

    public class SwitchToWorldmap : MessageBase
    {
        /// <summary>
        /// The stage whose map opens; null opens the map of the next stage to play.
        /// </summary>
        public int? InitialStageID;
        /// <summary>
        /// The stage whose start popup opens once the map is shown; null opens none.
        /// </summary>
        public int? AutoStartStageID;
    }

    public class SwitchToCampaignComics : MessageBase
    {
        /// <summary>
        /// The comics' scene.
        /// </summary>
        public string SceneName;
        public int ComicsStageID;
        /// <summary>
        /// Run when the comics end (the stage's duel); null ends them without one.
        /// </summary>
        public Action NextAction;
    }

    public class SwitchToSpecialMissionIntro : MessageBase
    {
        public string SceneName;
        public Action NextAction;
        public int StageID;
    }

    public class SwitchToSpecialMission : MessageBase
    {
        public int? StageId;
        public bool isOpenPopup;
    }

    public class SwitchToShop : MessageBase
    {
        /// <summary>
        /// The shop tab to open; null opens the default one.
        /// </summary>
        public string ShopType;
    }

    public class SwitchToMatching : MessageBase
    {
        public DuelType DuelType;

        public SwitchToMatching(DuelType duelType)
        {
            DuelType = duelType;
        }
    }

    public class SwitchToContentsDeckEditor : MessageBase
    {
        public DeckType DeckType;
    }

    public class SwitchToEventMode : MessageBase
    {
        public string StageGroupId;
        public bool IsDailyEvent;
    }

    public class SwitchToRoguelike : MessageBase
    {
        /// <summary>
        /// Starts the run over.
        /// </summary>
        public bool IsReset;
    }

    /// <summary>
    /// A step taken on the current state's screen (a page, a tab, a popup): when the state is
    /// entered again its steps are replayed in order, so the screen comes back as it was left.
    /// </summary>
    public class AddHistory : MessageBase
    {
        public string Name;
        public Action Action;
    }

    /// <summary>
    /// Drops the current state's last step (its window was closed).
    /// </summary>
    public class PopHistory : MessageBase
    {
    }

    /// <summary>
    /// Drops the current state's steps; IsForce drops those of every state.
    /// </summary>
    public class ClearHistory : MessageBase
    {
        public bool IsForce;
    }

    #endregion

    class HistoryEntry
    {
        public State State;
        public string Name;
        public Action Action;
    }

    [Injection]
    MVSceneLoadModule sceneLoadModule;

    public State CurrentState { get; private set; } = State.None;
    public State PrevState { get; private set; } = State.None;
    public bool IsSwitching { get { return switching != null; } }

    List<IModule> stateModules = new List<IModule>();
    List<HistoryEntry> history = new List<HistoryEntry>();
    bool replaying;

    Chore switching;
    State pendingState;
    MessageBase pendingMessage;

    public override void OnRegistered()
    {
        // The start scene is already loaded; its state is entered once every module the bootstrap
        // registers is in.
        switching = Chore.Create(EnterFirstState());
        switching.Execute();
    }

    public override void OnUnregistering()
    {
        switching.SafeCancel();
        switching = null;
        UnregisterStateModules();
    }

    /// <summary>
    /// Whether the scene shows the main UI (the bottom menu) over it.
    /// </summary>
    public static bool IsShowMainUI(string sceneName)
    {
        return mainUIScenes.Contains(sceneName);
    }

    #region Handlers

    [Handler]
    void OnHandle(SwitchToState msg) { Switch(msg.State, msg); }

    [Handler]
    void OnHandle(SwitchToWorldmap msg) { Switch(State.Worldmap, msg); }

    [Handler]
    void OnHandle(SwitchToCampaignComics msg) { Switch(State.CampaignComics, msg); }

    [Handler]
    void OnHandle(SwitchToSpecialMissionIntro msg) { Switch(State.SpecialMissionIntro, msg); }

    [Handler]
    void OnHandle(SwitchToSpecialMission msg) { Switch(State.SpecialMission, msg); }

    [Handler]
    void OnHandle(SwitchToShop msg) { Switch(State.Shop, msg); }

    [Handler]
    void OnHandle(SwitchToMatching msg) { Switch(State.Matching, msg); }

    [Handler]
    void OnHandle(SwitchToContentsDeckEditor msg) { Switch(State.ContentsDeckEditor, msg); }

    [Handler]
    void OnHandle(SwitchToEventMode msg) { Switch(State.EventMode, msg); }

    [Handler]
    void OnHandle(SwitchToRoguelike msg) { Switch(State.Roguelike, msg); }

    [Handler]
    void OnHandle(AddHistory msg)
    {
        // Steps taken while the history itself is replayed are already in it.
        if (replaying)
            return;

        history.Add(new HistoryEntry { State = CurrentState, Name = msg.Name, Action = msg.Action });
    }

    [Handler]
    void OnHandle(PopHistory msg)
    {
        int last = history.FindLastIndex(entry => entry.State == CurrentState);
        if (last >= 0)
            history.RemoveAt(last);
    }

    [Handler]
    void OnHandle(ClearHistory msg)
    {
        if (msg.IsForce)
            history.Clear();
        else
            history.RemoveAll(entry => entry.State == CurrentState);
    }

    #endregion

    /// <summary>
    /// A switch asked for during another one follows it; of several, the last asked wins.
    /// </summary>
    void Switch(State next, MessageBase msg)
    {
        if (switching != null)
        {
            pendingState = next;
            pendingMessage = msg;
            return;
        }

        // Set before it runs: a switch that ends at once has cleared it.
        switching = Chore.Create(SwitchChore(next, msg));
        switching.Execute();
    }

    IEnumerator EnterFirstState()
    {
        yield return null;

        EnterState(State.Start, null);
        FinishSwitch(State.Start, State.None);
    }

    IEnumerator SwitchChore(State next, MessageBase msg)
    {
        State prev = CurrentState;
        Debug.Log("MVStateModule: " + prev + " -> " + next);

        UnregisterStateModules();

        bool loaded = false;
        bool transited = false;
        string sceneName = GetSceneName(next, msg);
        Action onLoadComplete = () =>
        {
            EnterState(next, msg);
            loaded = true;
        };
        Action onTransitComplete = () => transited = true;

        bool handled = false;
        TransitScene(sceneName, onLoadComplete, onTransitComplete, IsManualWait(next), ref handled);
        if (!handled)
        {
            // Without the transition overlay the scene is just loaded.
            sceneLoadModule.Load(sceneName, false, LoadSceneMode.Single);
            yield return WaitFor.Message<MVSceneLoadModule.LoadCompleted>(sceneName);
            onLoadComplete();
            onTransitComplete();
        }

        while (!loaded || !transited)
            yield return null;

        IEnumerator mainUI = null;
        UpdateMainUI(next, sceneName, ref mainUI);
        if (mainUI != null)
            yield return mainUI;

        FinishSwitch(next, prev);
    }

    /// <summary>
    /// The scene is loaded: the state's modules come in, then its history is replayed.
    /// </summary>
    void EnterState(State next, MessageBase msg)
    {
        PrevState = CurrentState;
        CurrentState = next;

        Action onEntered;
        stateModules = CreateStateModules(next, msg, out onEntered);
        foreach (var module in stateModules)
        {
            // As a scene object's failing Awake is in Unity, a module that fails as it comes in
            // (its screen lacks what it reads) is logged, and the state's others still come in.
            try
            {
                GameSystem.RegisterModule(module);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        onEntered?.Invoke();

        ReplayHistory(next);
    }

    void FinishSwitch(State next, State prev)
    {
        switching = null;
        new StateSwitchComplete { State = next, PrevState = prev }.Dispatch(next.ToString());

        // A switch asked for meanwhile goes on now.
        if (switching == null && pendingMessage != null)
        {
            var msg = pendingMessage;
            pendingMessage = null;
            Switch(pendingState, msg);
        }
    }

    void UnregisterStateModules()
    {
        for (int i = stateModules.Count - 1; i >= 0; --i)
            GameSystem.UnregisterModule(stateModules[i]);
        stateModules.Clear();
    }

    void ReplayHistory(State state)
    {
        var steps = history.FindAll(entry => entry.State == state);
        replaying = true;
        try
        {
            foreach (var step in steps)
                step.Action?.Invoke();
        }
        finally
        {
            replaying = false;
        }
    }

    /// <summary>
    /// Loads the scene behind the transition overlay (MVStateModule.Transition.cs) and sets
    /// handled; left unset when the overlay is not in the build.
    /// </summary>
    partial void TransitScene(string sceneName, Action onLoadComplete, Action onTransitComplete, bool manualWait, ref bool handled);

    /// <summary>
    /// Shows or hides the bottom menu over the state's scene (MVStateModule.MainUI.cs); wait is
    /// set when its scene has to load first.
    /// </summary>
    partial void UpdateMainUI(State next, string sceneName, ref IEnumerator wait);
}
