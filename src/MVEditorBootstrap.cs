/*
 * Fills the IBootstrap hooks. InitializeSystem starts GameSystem and keeps the Execution object
 * alive, and InitializeEnvironment passes the optional config text to GameSystem.Config.
 * InitializeSerializer gives the message serializer the catalog's default protocol, and
 * InitializeModule registers the long-lived modules one after another. The begin and end hooks and
 * the catalog and watcher steps do nothing.
 */
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using ZenviRen;

/// <summary>
/// The game's bootstrap, named by FirstAwake: it starts GameSystem, keeps the Execution object
/// across scene loads, reads the config and registers the modules the game keeps for its whole
/// run.
/// </summary>
public class MVEditorBootstrap : IBootstrap
{
    /// <summary>
    /// Resources.Load takes a path inside a Resources folder without its extension, so this names a
    /// text asset called Config at the top of one.
    /// </summary>
    const string CONFIG_PATH = "Config";

    public MVEditorBootstrap()
    {
    }

    public void BeginHook()
    {
    }

    public void EndHook()
    {
    }

    public void InitializeSystem()
    {
        GameSystem.Initialize();

        // The frame calls come from this object, so it has to outlive every scene.
        var execution = GameObject.Find("Execution");
        // GameObject.Find sees only active objects, so an inactive or absent Execution is left to
        // go with its scene, and no error is logged.
        if (execution != null)
            Object.DontDestroyOnLoad(execution);
    }

    /// <summary>
    /// Config is the "key=value" text at Resources/Config, when there is one.
    /// </summary>
    public void InitializeEnvironment()
    {
        var config = Resources.Load<TextAsset>(CONFIG_PATH);
        // With no such asset, GameSystem.Config is not loaded from here at all; when the asset is
        // there, its whole text is passed in.
        if (config != null)
            GameSystem.Config.Load(config.text);
    }

    public void InitializeAssemblyCatalog(AssemblyCatalog catalog)
    {
    }

    public void InitializeSerializer(MessageSerializer serializer)
    {
        // The protocol comes from GameSystem.AssemblyCatalog; the catalog hook above leaves the
        // catalog as it is.
        serializer.Protocol = GameSystem.AssemblyCatalog.CreateDefaultProtocol();
    }

    public void InitializeWatcher()
    {
    }

    public void InitializeModule()
    {
        // Each line registers a new instance, in the order written; the toy module below is the
        // one exception.
        GameSystem.RegisterModule(new ResolutionModule());
        GameSystem.RegisterModule(new GraphicsConfigModule());
        GameSystem.RegisterModule(new SeasonalControlModule());
        // MVSceneLoadModule dispatches LoadCompleted only while FindModule returns it, so this
        // instance is the one whose messages MVStateModule's LoadMainUI waits for.
        GameSystem.RegisterModule(new MVSceneLoadModule());
        // MVStateModule builds a fresh module list for a state on every switch, whereas the
        // modules registered here stay for the whole run.
        GameSystem.RegisterModule(new MVStateModule());
        GameSystem.RegisterModule(new MVUIInputModule());
        GameSystem.RegisterModule(new ZenviRen.AssetBundle.AssetBundleModule());
        GameSystem.RegisterModule(new BackgroundDownloadIndicatorModule());
        GameSystem.RegisterModule(new RPCModule());
        GameSystem.RegisterModule(new ServerDataModule());
        GameSystem.RegisterModule(new LoginModule());
        // A ToyModule kept in RestartManager.toyModule is registered again rather than replaced; a
        // new one is made only when that field is null.
        GameSystem.RegisterModule(IxmeZa.RestartManager.toyModule ?? new ToyModule());
        GameSystem.RegisterModule(new PlayerPrefsModule());
        GameSystem.RegisterModule(new MoneyModule());
        GameSystem.RegisterModule(new DeckModule());
        GameSystem.RegisterModule(new ChallengeModule());
        GameSystem.RegisterModule(new CardModule());
        GameSystem.RegisterModule(new TutorialModule());
        GameSystem.RegisterModule(new TestingModule());
        GameSystem.RegisterModule(new DebugInfoCanvasController());
        GameSystem.RegisterModule(new ZenviRen.DebugMenu.GameDevAssistsModule());
        GameSystem.RegisterModule(new ZenviRen.Sound.SoundSceneController());
        GameSystem.RegisterModule(new ZenviRen.Sound.SoundModule());
        GameSystem.RegisterModule(new MailModule());
        GameSystem.RegisterModule(new RewardModule());
        GameSystem.RegisterModule(new EventModeModule());
        GameSystem.RegisterModule(new BoosterModule());
        GameSystem.RegisterModule(new ShopModule());
        GameSystem.RegisterModule(new CardLevelUpModule());
        GameSystem.RegisterModule(new CardRenewalModule());
        GameSystem.RegisterModule(new ZenviRen.UI.MailBoxUIController());
        GameSystem.RegisterModule(new FriendModule());
        GameSystem.RegisterModule(new FriendUIModule());
        GameSystem.RegisterModule(new ZenviRen.ReddotIndicator.ReddotIndicatorModule());
        GameSystem.RegisterModule(new HttpModule());
        GameSystem.RegisterModule(new RankingManagerModule());
        GameSystem.RegisterModule(new ZenviRen.UI.Modal.ModalModule());
        GameSystem.RegisterModule(new NoticeBoardModule());
        GameSystem.RegisterModule(new ZenviRen.Presentation.SceneTransition());
        GameSystem.RegisterModule(new ZenviRen.UI.UIHistoryModule());
        GameSystem.RegisterModule(new UserLevelDataModule());
        GameSystem.RegisterModule(new AttendanceCheckModule());
        GameSystem.RegisterModule(new AlertGoalModule());
        GameSystem.RegisterModule(new LiveNoticeModule());
        GameSystem.RegisterModule(new StoryModule());
        GameSystem.RegisterModule(new StoryHistoryModule());
        GameSystem.RegisterModule(new ZenviRen.Unlock.UnlockController());
        GameSystem.RegisterModule(new ZenviRen.DailyMission.DailyMissionMainModule());
        GameSystem.RegisterModule(new ZenviRen.Presentation.SimplePresentationModule());
        GameSystem.RegisterModule(new ZenviRen.Presentation.RandomBoxPresentationHelper());
        GameSystem.RegisterModule(new LabArenaModule());
        GameSystem.RegisterModule(new RankingArenaModule());
        GameSystem.RegisterModule(new ZenviRen.Roguelike.RoguelikeModule());
    }
}
