/*
 * Owns the main menu's layout canvas, tutorial canvas and bottom menu, and turns bottom-menu
 * clicks into state-switch messages. The canvases are marked to survive scene loads when the
 * module is registered. Disconnect destroys them, and Reconnect finds their replacements by name
 * and wires them up again. The show, select and back calls, and the indicator and unlock handlers,
 * all delegate to the BottomMainMenu found under the layout canvas. Each click handler reads the
 * injected state module, so it can skip a switch to the state that is already current.
 */
using Melvezo;
using System;
using ZenviRen.UI.MainMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using ZenviRen;

public class MainUIModule : Melvezo.Module
{
    [Injection]
    MVStateModule stateModule = null;

    [SceneObject("MainUILayoutCanvas")]
    Canvas layoutCanvas = null;

    [SceneObject("UITutorialCanvas")]
    Canvas uiTutorialCanvas = null;

    [SceneObject("MainUILayoutCanvas/BottomMainMenu")]
    BottomMainMenu bottomMainMenu;

    /// <summary>
    /// Set by Disconnect and cleared by Reconnect; Reconnect does nothing while this is false, so
    /// calling it twice in a row rebinds only once.
    /// </summary>
    public bool IsDisconnected { get; private set; }

	public override void OnRegistered()
	{
        // Both canvases must outlive scene changes, because the bottom menu stays on screen while
        // the other scenes load and unload.
        UnityEngine.Object.DontDestroyOnLoad(layoutCanvas.gameObject);
        UnityEngine.Object.DontDestroyOnLoad(uiTutorialCanvas.gameObject);
        // Outside MainMenuScene the menu starts hidden, and isFast hides it at once.
        if (!SceneManager.GetSceneByName("MainMenuScene").isLoaded)
        {
            this.ShowLayout(false, State.Hide, true);
        }
    }

	public void Disconnect()
	{
        // Once the canvases are destroyed, the stored references, including bottomMainMenu under
        // the layout canvas, are unusable until Reconnect replaces them.
        UnityEngine.Object.Destroy(layoutCanvas.gameObject);
        UnityEngine.Object.Destroy(uiTutorialCanvas.gameObject);
        IsDisconnected = true;
    }
	public void Reconnect()
	{
        if (!IsDisconnected)
        {
            return;
        }

        IsDisconnected = false;
        // The canvases are looked up by name in the loaded scenes, because the references the
        // injection set up now point to destroyed objects.
        layoutCanvas = GameObject.Find("MainUILayoutCanvas").GetComponent<Canvas>();
        uiTutorialCanvas = GameObject.Find("UITutorialCanvas").GetComponent<Canvas>();
        // bottomMainMenu must be refreshed after layoutCanvas, since it is searched for among the
        // new canvas's children.
        bottomMainMenu = layoutCanvas.GetComponentInChildren<BottomMainMenu>();

        UnityEngine.Object.DontDestroyOnLoad(layoutCanvas.gameObject);
        UnityEngine.Object.DontDestroyOnLoad(uiTutorialCanvas.gameObject);

        // The tutorial module is optional; when it is present, it is handed the new tutorial
        // canvas.
        var tutorialModule = GameSystem.FindModule<TutorialModule>();
        if(tutorialModule != null)
        {
            tutorialModule.Reconnect(uiTutorialCanvas.gameObject);
        }
        // The freshly bound menu starts hidden, just as on registration outside the main menu
        // scene.
        this.ShowLayout(false, State.Hide, true);
        SceneManagerEx.RemoveEmptyScenes();
    }

    public void UpdateCanvasCamera()
    {
		// Camera.main is the fallback. Any camera on the "UI" layer then overrides it, and the
		// last one in Camera.allCameras wins: with a main camera and two UI-layer cameras A then
		// B, both canvases end on B.
		SetCanvasCamera(Camera.main);
        Camera[] cameras = Camera.allCameras;
        foreach (Camera camera in cameras)
        {
            if (camera.gameObject.layer == LayerMask.NameToLayer("UI"))
            {
				SetCanvasCamera(camera);
            }
        }
    }

	private void SetCanvasCamera(Camera camera)
    {
        this.layoutCanvas.worldCamera = camera;
        this.uiTutorialCanvas.worldCamera = camera;
    }

    /// <summary>
    /// Only the layout canvas changes; the tutorial canvas keeps its current camera.
    /// </summary>
    public void SetLayoutCanvasCamera(Camera camera)
    {
        this.layoutCanvas.worldCamera = camera;
    }

    //ui
    public void ShowLayout(bool showUserprofile, State state, bool isFast = false)
    {
        ShowMainMenu(state, isFast);
    }

    public void ShowMainMenu(State state, bool isFast = false)
    {
        bottomMainMenu.ShowMainMenu(state, isFast);
    }

    public void SelectButton(ButtonType type, params ButtonType[] disables)
    {
        bottomMainMenu.SelectButton(type, disables);
    }

    public void BackButton(ButtonType type, params ButtonType[] disables)
    {
        bottomMainMenu.BackButton(type, disables);
    }

    public State GetMainMenuState()
    {
        // Reports the bottom menu's last applied state, not the state module's current state.
        return bottomMainMenu.LastState;
    }

    [Handler]
    void Handler(Melvezo.InitialExecution.Focused msg)
    {
        if (msg.Focus)
        {
        }
    }

    [Handler("MainMenu/Mission")]
    void OnMissionButton(MVUIInputModule.MVUIClick msg)
    {
        // The click sound plays before the state check, so clicking the button of the screen
        // already shown still sounds.
        ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);

        if(stateModule.CurrentState == MVStateModule.State.MainMenu)
        {
            return;
        }

        // Popups are closed after the switch is dispatched, and only when the state actually
        // changes.
        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();
    }

    [Handler("MainMenu/Battle")]
    void OnBattleButton(MVUIInputModule.MVUIClick msg)
    {
        ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);

        if (stateModule.CurrentState == MVStateModule.State.Battle)
        {
            return;
        }

        new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
        new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();
    }

    [Handler("MainMenu/DeckEditor")]
    void OnDeckEditorButton(MVUIInputModule.MVUIClick msg)
    {
        ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);

        if (stateModule.CurrentState == MVStateModule.State.DeckEditor)
        {
            return;
        }

        new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
        new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();
    }

    [Handler("MainMenu/Community")]
    void OnGuildButton(MVUIInputModule.MVUIClick msg)
    {
        ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);

        if(stateModule.CurrentState == MVStateModule.State.Guild)
        {
            return;
        }

        new MVStateModule.SwitchToState(MVStateModule.State.Guild).Dispatch();
        new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();
    }

    [Handler("MainMenu/Shop")]
    void OnShopButton(MVUIInputModule.MVUIClick msg)
    {
        ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
        
        if (stateModule.CurrentState == MVStateModule.State.Shop)
        {
            return;
        }

        // The shop is entered with its own SwitchToShop message, while the other buttons use
        // SwitchToState.
        new MVStateModule.SwitchToShop().Dispatch();
        new ZenviRen.UI.Modal.ModalModule.CloseAllPopup().Dispatch();
    }

    [Handler]
    void SetBottomMenuIndicatorStatus(ZenviRen.ReddotMessage.SetBottomMenuIndictorCall msg)
    {
        bottomMainMenu.SetButtonIndicator(msg.Type, msg.Value);
    }

    [Handler]
    void OnHandle(ZenviRen.UnlockMessage.UnlockChangedCall msg)
    {
        // An unlock change shows the menu only when it has no state yet (Non); a menu that is
        // hidden or shown is left alone.
        if (GetMainMenuState() == State.Non)
        {
            ShowMainMenu(State.Show, true);
        }
    }
}
