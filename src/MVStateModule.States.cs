/*
 * Holds MVStateModule's per-state tables and builders. GetSceneName picks the scene a switch
 * loads, and lets a comics or mission intro message name its own. CreateStateModules turns the
 * state and its message into a new module list, handing most states to a per-screen partial
 * builder. mainUIScenes and mainUIButtons feed the MainUI part: ShowMainUI uses TryGetValue, so a
 * state missing from mainUIButtons shows the bottom menu with no button selected. IsManualWait
 * tells which states close the transition themselves.
 */
using System;
using System.Collections.Generic;
using Melvezo;

/// <summary>
/// The states' table: each state's scene and the modules it registers while it is current.
/// A screen joins by adding its modules to its state's case in CreateStateModules once they are
/// in the build.
/// </summary>
public partial class MVStateModule
{
    /// <summary>
    /// Two pairs share a scene: Start and Reconnect both load StartScene, and CampaignComics and
    /// SpecialMissionIntro both load ComicsScene.
    /// </summary>
    static readonly Dictionary<State, string> sceneNames = new Dictionary<State, string>
    {
        { State.Start, "StartScene" },
        { State.Registration, "RegistrationScene" },
        { State.Reconnect, "StartScene" },
        { State.MainMenu, "MainMenuScene" },
        { State.Battle, "BattleScene" },
        { State.DeckEditor, "DeckEditorScene" },
        { State.ContentsDeckEditor, "ContentsDeckEditorScene" },
        { State.Shop, "ShopScene" },
        { State.Guild, "GuildScene" },
        { State.Friend, "FriendScene" },
        { State.CardBook, "CardBookScene" },
        { State.Decompose, "DecomposeScene" },
        { State.Worldmap, "WorldmapScene" },
        { State.CampaignComics, "ComicsScene" },
        { State.Duel, "DuelScene" },
        { State.DuelResult, "DuelResultScene" },
        { State.RankResult, "RankResultScene" },
        { State.LabArenaResult, "LabArenaResultScene" },
        { State.SpecialMission, "SpecialMissionScene" },
        { State.SpecialMissionIntro, "ComicsScene" },
        { State.Operation, "OperationScene" },
        { State.Infinity, "InfinityModeScene" },
        { State.EventMode, "EventModeScene" },
        { State.Laboratory, "LaboratoryScene" },
        { State.Matching, "MatchingScene" },
        { State.RankStandby, "RankStandbyScene" },
        { State.ArenaPreparation, "ArenaPreparationScene" },
        { State.Roguelike, "RoguelikeScene" },
    };

    /// <summary>
    /// The scenes under the bottom menu: its buttons lead to their states.
    /// </summary>
    static readonly HashSet<string> mainUIScenes = new HashSet<string>
    {
        "MainMenuScene", "BattleScene", "DeckEditorScene", "GuildScene", "ShopScene",
    };

    /// <summary>
    /// The bottom menu's button of each of its states.
    /// </summary>
    static readonly Dictionary<State, ZenviRen.UI.MainMenu.ButtonType> mainUIButtons = new Dictionary<State, ZenviRen.UI.MainMenu.ButtonType>
    {
        { State.MainMenu, ZenviRen.UI.MainMenu.ButtonType.Mission },
        { State.Battle, ZenviRen.UI.MainMenu.ButtonType.Battle },
        { State.DeckEditor, ZenviRen.UI.MainMenu.ButtonType.DeckEditor },
        { State.Guild, ZenviRen.UI.MainMenu.ButtonType.Community },
        { State.Shop, ZenviRen.UI.MainMenu.ButtonType.Shop },
    };

    /// <summary>
    /// Comics name their own scene.
    /// </summary>
    static string GetSceneName(State state, MessageBase msg)
    {
        // A message whose SceneName is null or empty falls through to the table. The check tests
        // the message's type, not the state, so a named scene wins whichever state it came with.
        var comics = msg as SwitchToCampaignComics;
        if (comics != null && !string.IsNullOrEmpty(comics.SceneName))
            return comics.SceneName;
        var intro = msg as SwitchToSpecialMissionIntro;
        if (intro != null && !string.IsNullOrEmpty(intro.SceneName))
            return intro.SceneName;
        // The indexer throws KeyNotFoundException for any state absent from sceneNames, such as
        // one added to State but not to the table.
        return sceneNames[state];
    }

    /// <summary>
    /// The states whose module ends the scene transition itself, with ManualWaitFinish, once its
    /// data are in.
    /// </summary>
    static bool IsManualWait(State state)
    {
        // Only Laboratory answers true, so no other state's transition is left for its module to
        // end.
        return state == State.Laboratory;
    }

    /// <summary>
    /// The state's modules, made from the message that switched to it, in registration order;
    /// onEntered runs once they are registered.
    /// </summary>
    static List<IModule> CreateStateModules(State state, MessageBase msg, out Action onEntered)
    {
        // A new list is made on each call, so no list is reused between switches.
        var modules = new List<IModule>();
        // Only the Duel, Worldmap, comics and ContentsDeckEditor cases pass onEntered on by ref;
        // every other state returns it null.
        onEntered = null;
        switch (state)
        {
            // Start adds AssetBundleWaitingModule ahead of StartSceneModule, while Reconnect
            // shares the scene but registers StartSceneModule alone.
            case State.Start:
                modules.Add(new ZenviRen.AssetBundleWaitingModule());
                modules.Add(new ZenviRen.StartSceneModule());
                break;
            case State.Reconnect:
                modules.Add(new ZenviRen.StartSceneModule());
                break;
            case State.Registration:
                modules.Add(new ZenviRen.RegistrationSceneModule());
                break;
            // The home screen's own modules go first and DailyMissionController last, since
            // registration follows list order.
            case State.MainMenu:
                CreateMainMenuStateModules(modules);
                modules.Add(new ZenviRen.DailyMission.DailyMissionController());
                break;
            case State.Duel:
                // The duel builder reads msg as SwitchToPvP and otherwise casts it to
                // SwitchToDuel, so any other message type throws InvalidCastException there.
                CreateDuelStateModules(msg, modules, ref onEntered);
                break;
            case State.DuelResult:
                CreateDuelResultStateModules(msg, modules);
                break;
            case State.RankResult:
                CreateRankResultStateModules(msg, modules);
                break;
            case State.LabArenaResult:
                CreateLabArenaResultStateModules(msg, modules);
                break;
            case State.Battle:
                CreateBattleStateModules(modules);
                break;
            case State.Worldmap:
                CreateWorldmapStateModules(msg, modules, ref onEntered);
                break;
            case State.CampaignComics:
            case State.SpecialMissionIntro:
                // One builder serves both comics states and receives the state itself to tell them
                // apart.
                CreateComicsStateModules(state, msg, modules, ref onEntered);
                break;
            case State.SpecialMission:
                CreateSpecialMissionStateModules(msg, modules);
                break;
            // Operation, Infinity, Battle, Guild, CardBook, Decompose, DeckEditor, RankStandby and
            // Laboratory pass only the list, so their modules cannot vary with the message that
            // switched to them.
            case State.Operation:
                CreateOperationStateModules(modules);
                break;
            case State.Infinity:
                CreateInfinityStateModules(modules);
                break;
            case State.EventMode:
                CreateEventModeStateModules(msg, modules);
                break;
            case State.Shop:
                CreateShopStateModules(msg, modules);
                break;
            case State.Guild:
                CreateGuildStateModules(modules);
                break;
            case State.CardBook:
                CreateCardBookStateModules(modules);
                break;
            case State.Decompose:
                CreateDecomposeStateModules(modules);
                break;
            case State.DeckEditor:
                CreateDeckEditorStateModules(modules);
                break;
            case State.ContentsDeckEditor:
                CreateContentsDeckEditorStateModules(msg, modules, ref onEntered);
                break;
            case State.RankStandby:
                CreateRankStandbyStateModules(modules);
                break;
            case State.Laboratory:
                CreateLaboratoryStateModules(modules);
                break;
            case State.Matching:
                CreateMatchingStateModules(msg, modules);
                break;
        }
        // States with no case, such as Friend, ArenaPreparation and Roguelike, get an empty list
        // and a null onEntered.
        return modules;
    }

    /// <summary>
    /// The duel scene's modules, made from SwitchToDuel or SwitchToPvP (MVStateModule.Duel.cs).
    /// </summary>
    static partial void CreateDuelStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered);

    /// <summary>
    /// The result screen's modules, made from SwitchToDuelResult
    /// (ZenviRen/UI/DeulResult/MVStateModule.DuelResult.cs).
    /// </summary>
    static partial void CreateDuelResultStateModules(MessageBase msg, List<IModule> modules);
    /// <summary>
    /// Like the duel result, the rank and lab arena result builders take the switching message,
    /// whose fields carry the win, the rewards and the duel scene parameters to show.
    /// </summary>
    static partial void CreateRankResultStateModules(MessageBase msg, List<IModule> modules);
    static partial void CreateLabArenaResultStateModules(MessageBase msg, List<IModule> modules);

    /// <summary>
    /// The home screen's modules (MVStateModule.MainUI.cs).
    /// </summary>
    static partial void CreateMainMenuStateModules(List<IModule> modules);

    // The screens' modules, each in a file beside its screen (MVStateModule.<State>.cs), built
    // with it.
    static partial void CreateBattleStateModules(List<IModule> modules);
    /// <summary>
    /// Builders that take onEntered by ref may set it; one that does not set it passes on the null
    /// assigned before the switch.
    /// </summary>
    static partial void CreateWorldmapStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered);
    static partial void CreateComicsStateModules(State state, MessageBase msg, List<IModule> modules, ref Action onEntered);
    static partial void CreateSpecialMissionStateModules(MessageBase msg, List<IModule> modules);
    /// <summary>
    /// These are partial void methods, so each call is dropped when no part of the class gives the
    /// method a body, and its case then adds nothing to the list.
    /// </summary>
    static partial void CreateOperationStateModules(List<IModule> modules);
    static partial void CreateInfinityStateModules(List<IModule> modules);
    static partial void CreateEventModeStateModules(MessageBase msg, List<IModule> modules);
    static partial void CreateShopStateModules(MessageBase msg, List<IModule> modules);
    static partial void CreateGuildStateModules(List<IModule> modules);
    static partial void CreateCardBookStateModules(List<IModule> modules);
    static partial void CreateDecomposeStateModules(List<IModule> modules);
    static partial void CreateDeckEditorStateModules(List<IModule> modules);
    /// <summary>
    /// ContentsDeckEditor takes the message and onEntered, unlike DeckEditor, which gets the list
    /// alone.
    /// </summary>
    static partial void CreateContentsDeckEditorStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered);
    static partial void CreateRankStandbyStateModules(List<IModule> modules);
    static partial void CreateLaboratoryStateModules(List<IModule> modules);
    static partial void CreateMatchingStateModules(MessageBase msg, List<IModule> modules);
}
