using System.Collections;
using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI.MainMenu;

/// <summary>
/// The bottom menu over the screens: its additive "MainUI" scene loads with the first state whose
/// scene shows it, or with a duel before any such state (the first-run tutorial's), and
/// MainUIModule stays registered from then on. Each switch shows it, with the state's button
/// selected, or hides it; a duel takes it down and the next state that shows it loads it again.
/// </summary>
public partial class MVStateModule
{
    const string MAIN_UI_SCENE = "MainUI";

    /// <summary>
    /// The home screen: its map's buttons lead to the modes, states and popups; its red dots are
    /// loaded as it opens, and a bubble guides the player to the mode the level has reached.
    /// </summary>
    static partial void CreateMainMenuStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.ReddotIndicator.ReddotLoader());
        modules.Add(new ZenviRen.MainMenuModule());
        modules.Add(new ZenviRen.ModeGuideModule());
    }

    partial void UpdateMainUI(State next, string sceneName, ref IEnumerator wait)
    {
        var mainUI = GameSystem.FindModule<MainUIModule>();
        bool connected = mainUI != null && !mainUI.IsDisconnected;

        if (next == State.Duel)
        {
            if (connected)
                mainUI.Disconnect();
            else if (mainUI == null)
                wait = LoadMainUI(null, next);
            return;
        }

        if (!IsShowMainUI(sceneName))
        {
            if (connected)
                mainUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Hide);
            return;
        }

        if (connected)
            ShowMainUI(mainUI, next);
        else
            wait = LoadMainUI(mainUI, next);
    }

    IEnumerator LoadMainUI(MainUIModule mainUI, State next)
    {
        sceneLoadModule.Load(MAIN_UI_SCENE);
        yield return WaitFor.Message<MVSceneLoadModule.LoadCompleted>(MAIN_UI_SCENE);

        if (mainUI == null)
        {
            mainUI = new MainUIModule();
            GameSystem.RegisterModule(mainUI);
        }
        else
        {
            mainUI.Reconnect();
        }
        if (next == State.Duel)
            mainUI.Disconnect();
        else
            ShowMainUI(mainUI, next);
    }

    static void ShowMainUI(MainUIModule mainUI, State state)
    {
        mainUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Show);

        ButtonType button;
        if (mainUIButtons.TryGetValue(state, out button))
            mainUI.SelectButton(button);
    }
}
