/*
 * Runs the in-duel debug menu: it builds the debug UI from a prefab, reacts to menu, slot and
 * close messages, and fills a scrollable panel with buttons that queue debug duel actions, change
 * presentation speed or flip display and option toggles. OnRegistered must run first, because it
 * creates and caches the panel objects that every other handler reads. Messages arrive through the
 * Handler attributes: opening toggles the main menu, and sub-menus hide the scroll view and show
 * one of the cached panels, while CloseDebugMenu always resets them. The character name and target
 * player set by SetCharacterName are kept until the next slot click turns them into a recruit
 * action. StartDuel and LoadSoundScene set up a whole PVE duel and the sound scene from config and
 * sample data.
 */
using Melvezo;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.DuelScene;
using ZenviRen.Sound;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using IxmeZa;
using EvtaRel;
using EvtaRel.Data;
using DarkTonic.MasterAudio;
using System.Collections;
using ZenviRen.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using Sirenix.Utilities;

namespace ZenviRen.DebugMenu {
    /// <summary>
    /// 듀얼 디버그 메뉴를 관리하는 모듈.
    /// </summary>
    public partial class DebugMenuController : Module {
        /// <summary>
        /// Static, so RegisterDevKey runs at most once per process, even when the controller is
        /// registered again with a new instance.
        /// </summary>
        private static bool isDevkeyRegistered;
        /// <summary>
        /// Per instance, unlike isDevkeyRegistered, so the panel buttons are added once for each
        /// controller and not again on a repeated RegisterButton message.
        /// </summary>
        private bool isDevButtonRegisterd = false;

        // 디버그 메뉴
        [SceneObject("Root/UILayers")] Transform root;
        /// <summary>
        /// Turned off while a search sub-menu is shown and turned back on by CloseDebugMenu,
        /// OnRegistered and OnOpenDebugButtonClicked's close path; OnUnregistering turns it off.
        /// </summary>
        [Injection] GameDevAssistsModule devModule;

        [Injection] private DuelScene.DuelSceneMainModule duelSceneMain;

        private Button open;

        /// <summary>
        /// Holds the current ON/OFF state of each toggle button, keyed by button name; registering
        /// the same name again overwrites its state.
        /// </summary>
        private readonly Dictionary<string, bool> toggleButtonValueCaches = new Dictionary<string, bool>();

        /// <summary>
        /// Holds the player a pending debug recruit is for; it returns to PlayerNo.Neutral once a
        /// slot click uses it.
        /// </summary>
        private PlayerNo debugTargetPlayerNo;
        /// <summary>
        /// A non-null value means a recruit is pending: SetCharacterName sets it and the next slot
        /// click uses it and clears it.
        /// </summary>
        private string debugCharacterName;
        
        public DebugMenuController() {
        }

        /// <summary>
        /// Instantiates the debug prefab under the UI layer root and caches its child objects by
        /// exact name, so each name here must match the prefab hierarchy as it is spelled, for
        /// example "CharaceterSearch".
        /// </summary>
        public override void OnRegistered() {
            duelDebugPrefab = BundleResources.Load<GameObject>("Prefabs/UI/DuelDebug");
            duelDebug = GameObject.Instantiate(duelDebugPrefab, root);
            duelDebug.name = "DuelDebug";
            debugMenu = duelDebug.FindChildByName("DebugMain");
            open = duelDebug.FindChildByName<Button>("OpenDebugPanel");
            open.onClick.AddListener(OnClickDebugPanel);
            debugPanel = debugMenu.FindChildByName("DebugMenuPanel");
            scrollView = debugMenu.FindChildByName("Scroll View");
            characterSearch = debugMenu.FindChildByName("CharaceterSearch");
            changeAIMode = debugMenu.FindChildByName("ChangeAIMode");
            changeIngameState = debugMenu.FindChildByName("ChangeIngameState");
            changeFieldState = debugMenu.FindChildByName("ChangeFieldState");
            changeIngamePlayerState = debugMenu.FindChildByName("ChangeIngamePlayerState");

            // The static flag is set after RegisterDevKey runs, so later registrations in the same
            // process skip it.
            if (!isDevkeyRegistered) {
                RegisterDevKey();
                isDevkeyRegistered = true;
            }

            devModule.IsEnabled = true;
        }
        
        /// <summary>
        /// Only switches the dev assist module off; the instantiated debug UI is left as it is.
        /// </summary>
        public override void OnUnregistering() {
            devModule.IsEnabled = false;
        }

        /// <summary>
        /// duelDebug is only set in OnRegistered, so before that this call does nothing.
        /// </summary>
        public void SetButtonActive(bool isActive) {
            if (duelDebug != null) {
                duelDebug.SetActive(isActive);
            }
        }
        
        /// <summary>
        /// Works as a toggle: if the main menu is already open it closes and resets, otherwise it
        /// opens with only the scroll view showing.
        /// </summary>
        [Handler("OpenDebugMenu")]
        void OnOpenDebugButtonClicked(DebugMenuMessage msg) {
            if (debugMenu.activeSelf) {
                CloseDebugMenu();
            } else {
                debugMenu.SetActive(true);
                ResetPanel();
            }
        }
        
        [Handler("DebugMenu/CloseButton")]
        void OnClickCloseMenu(MVUIInputModule.MVUIClick msg) {
            CloseDebugMenu();
        }
        
        /// <summary>
        /// Starts a two-step recruit: the name and player are stored, the slots are highlighted and
        /// the menu closes, and OnSlotClick then places the character in the slot the user picks.
        /// </summary>
        [Handler(nameof(SetCharacterName))]
        void SetCharacterName(DebugMenuMessage msg) {
            debugTargetPlayerNo = msg.Player;
            debugCharacterName = msg.InputName;
            duelSceneMain.UpdateSlotGlowForForceCharacter();
            CloseDebugMenu();
        }
        
        /// <summary>
        /// Expects the clicked object to carry either a Slot or a Character component, and uses the
        /// character's slot in the second case.
        /// </summary>
        [Handler("Slot")]
        void OnSlotClick(MVUIInputModule.MVUIClick msg) {
            DuelScene.Slot slot = msg.GameObject.GetComponent<DuelScene.Slot>();
            if (slot == null) {
                slot = msg.GameObject.GetComponent<DuelScene.Character>().Slot;
            }
            // With no pending name the click only resolves the slot and does nothing more.
            if (debugCharacterName != null) {
                duelSceneMain.DisableSlotGlow();
                EvtaRel.Duel.Action.RecruitCharacterDebug recruitAction =
                    new EvtaRel.Duel.Action.RecruitCharacterDebug(debugTargetPlayerNo, slot.SlotEnum, debugCharacterName,
                        false);
                // The pending state is cleared before the action is dispatched, so one
                // SetCharacterName gives exactly one recruit.
                debugCharacterName = null;
                debugTargetPlayerNo = PlayerNo.Neutral;
                // The recruit goes to the duel as an AddActionMessage, not as a direct call, and
                // the scene's main module handles it.
                DuelScene.DuelSceneMainModule.AddActionMessage action = new DuelScene.DuelSceneMainModule.AddActionMessage();
                action.Action = recruitAction;
                action.Dispatch();
            }
        }

        [Handler(nameof(CloseMenu))]
        void CloseMenu(DebugMenuMessage msg) {
            CloseDebugMenu();
        }

        /// <summary>
        /// Besides hiding the menu, it turns the dev module back on and resets the panels, so the
        /// next open starts at the button list.
        /// </summary>
        void CloseDebugMenu() {
            devModule.IsEnabled = true;
            ResetPanel();
            debugMenu.SetActive(false);
        }

        /// <summary>
        /// Shows the button list and hides all five sub-menu panels; each Show method below
        /// reverses part of this.
        /// </summary>
        void ResetPanel() {
            scrollView.SetActive(true);
            characterSearch.SetActive(false);
            changeAIMode.SetActive(false);
            changeIngameState.SetActive(false);
            changeFieldState.SetActive(false);
            changeIngamePlayerState.SetActive(false);
        }

        /// <summary>
        /// Preloads effects in turn: the "Duel" scene, two leaders, then every card of both sample
        /// decks, each waiting for the one before; StartDuel starts it through Chore.Execute.
        /// </summary>
        IEnumerator PreloadAsync() {
            yield return Presentation.EffectPreload.PreloadAsync(Presentation.EffectPreload.Source.Scene, "Duel");
            yield return Presentation.EffectPreload.PreloadAsync(Presentation.EffectPreload.Source.Leader, "SpiderManPeterParker");
            yield return Presentation.EffectPreload.PreloadAsync(Presentation.EffectPreload.Source.Leader, "VenomEdwardBrock");
            SampleDeckData sampleDeck1 = DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName1);
            SampleDeckData sampleDeck2 = DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName2);
            foreach (string card in sampleDeck1.Cards) 
            {
                yield return Presentation.EffectPreload.PreloadAsync(Presentation.EffectPreload.Source.Card, card);
            }
            foreach (string card in sampleDeck2.Cards) {
                yield return Presentation.EffectPreload.PreloadAsync(Presentation.EffectPreload.Source.Card, card);
            }
        }

        /// <summary>
        /// The duel's IsDebugUsable value is read once, when the first RegisterButton message
        /// arrives, and decides which buttons exist for this controller's lifetime.
        /// </summary>
        [Handler("RegisterButton")]
        void OnRegisterButton(DebugMenuMessage msg) {
            if (!isDevButtonRegisterd) {
                RegisterButton(duelSceneMain.Duel.IsDebugUsable);
                isDevButtonRegisterd = true;
            }
        }
        
        void RegisterDevKey() {
        }

        /// <summary>
        /// Adds the panel's buttons; a few always appear and the rest depend on conditions: Wave
        /// Skip only in SpecialMission duels, most duel-changing buttons only when isDebugUsable is
        /// true, and the speed buttons only when a feature value is zero.
        /// </summary>
        public void RegisterButton(bool isDebugUsable) {
            var debugPanelScrollView = debugPanel.GetComponent<DebugPanelScrollView>();
            // Only SpecialMission duels get the wave skip button.
            if (duelSceneMain.Duel.DuelType == DuelType.SpecialMission) {
                debugPanelScrollView.RegisterButton(
                    "Wave Skip(M)",
                    () => {
                        SkipWave();
                        CloseDebugMenu();
                    }, Color.yellow
                );
            }
            
            if (isDebugUsable) {
                debugPanelScrollView.RegisterButton(
                    "Win(F8)",
                    () => {
                        ForceWin();
                        CloseDebugMenu();
                    }, Color.yellow
                );
            }

            // Lose is added no matter what isDebugUsable is.
            debugPanelScrollView.RegisterButton(
                "Lose",
                () => {
                    GiveUpDuel();
                    CloseDebugMenu();
                }, Color.yellow
            );

            if (isDebugUsable) {
                debugPanelScrollView.RegisterButton(
                    "End Battle",
                    () => {
                        EndBattle();
                        CloseDebugMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Add Resource 10",
                    () => {
                        AddResource();
                        CloseDebugMenu();
                    }, new Color(1, 0.5f, 0)
                );
                // The search buttons leave the menu open, because they switch it to the search
                // panel and do not close it.
                debugPanelScrollView.RegisterButton(
                    "Add Card(F7)", () => { ShowCardSearchMenu(duelSceneMain.MyPlayerNo); },
                    new Color(1, 0.5f, 0)
                );
                debugPanelScrollView.RegisterButton(
                    "Recruit Character(F5)", () => { ShowCharacterSearchMenu(duelSceneMain.MyPlayerNo); },
                    new Color(1, 0.5f, 0)
                );
                debugPanelScrollView.RegisterButton(
                    "Recruit Enemy Character(Shift + F5)", () => { ShowCharacterSearchMenu(duelSceneMain.OpponentPlayerNo); },
                    new Color(1, 0.5f, 0)
                );
                debugPanelScrollView.RegisterButton(
                    "Remove Character(F6)",
                    () => {
                        ForceRemove();
                        CloseDebugMenu();
                    }, new Color(1, 0.5f, 0)
                );
                debugPanelScrollView.RegisterButton(
                    "Save Duel(F2)",
                    () => {
                        SaveDuel();
                        CloseDebugMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Load Duel(F3)",
                    () => {
                        LoadDuel();
                        CloseDebugMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Save Replay Duel",
                    () => {
                        SaveReplayDuel();
                        CloseDebugMenu();
                    }, Color.cyan
                );
                debugPanelScrollView.RegisterButton(
                    "ReplayDuel",
                    () => {
                        ReplayDuel();
                        CloseDebugMenu();
                    }, Color.cyan
                );
                debugPanelScrollView.RegisterButton(
                    "Replay(ShowHand)",
                    () => {
                        ReplayDuel(true);
                        CloseDebugMenu();
                    }, Color.cyan
                );
                // The AI buttons open the AI mode panel for the chosen player; the opponent is
                // worked out with GetOppositePlayerNo, not OpponentPlayerNo.
                debugPanelScrollView.RegisterButton(
                    "Change My AI",
                    () => { ShowChangeAIModeMenu(duelSceneMain.MyPlayerNo); },
                    Color.green
                );
                debugPanelScrollView.RegisterButton(
                    "Change Opponent AI",
                    () => { ShowChangeAIModeMenu(duelSceneMain.MyPlayerNo.GetOppositePlayerNo()); },
                    Color.green
                );
                debugPanelScrollView.RegisterButton(
                    "Change Ingame State",
                    () => {
                        ShowChangeIngameStateMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Change Player State",
                    () => {
                        ShowChangeIngamePlayerStateMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Change Field State",
                    () => {
                        ShowChangeFieldStateMenu();
                    }, Color.yellow
                );
                debugPanelScrollView.RegisterButton(
                    "Turn End",
                    () => {
                        EndPhase();
                        CloseDebugMenu();
                    }, Color.yellow
                );
            }

            // The four speed buttons exist only when the "ModifySpeedOnDebugMenu" feature value
            // casts to 0.
            if ((int)FeatureMatrix.Get("ModifySpeedOnDebugMenu") == 0) {
                debugPanelScrollView.RegisterButton(
                    "Skip 5s(F9)", () => { Skip5Seconds(); },
                    new Color(0.1f, 0.5f, 1f)
                );

                debugPanelScrollView.RegisterButton(
                    "Speed Up(F10)", () => { SpeedUp(); },
                    new Color(0.1f, 0.5f, 1f)
                );

                debugPanelScrollView.RegisterButton(
                    "Speed Down(F11)", () => { SpeedDown(); },
                    new Color(0.1f, 0.5f, 1f)
                );

                debugPanelScrollView.RegisterButton(
                    "Speed Reset(F12)", () => { SpeedReset(); },
                    new Color(0.1f, 0.5f, 1f)
                );
            }
            #region TriggerToggle

            if (isDebugUsable) {
                debugPanelScrollView.RegisterButton("Toggle Trigger",
                    () => {
                        // Reads the trigger state for the local player and writes its inverse to
                        // the duel's BattleConfig, so each press flips it: enabled becomes
                        // disabled and the reverse.
                        bool isTriggerEnabled = DuelCalculator.IsTriggerEnabled(duelSceneMain.Duel, duelSceneMain.MyPlayerNo);
                        if (isTriggerEnabled) {
                            duelSceneMain.Duel.BattleConfig.EnableTrigger = false;
                            Debug.Log("트리거 비활성화");
                        } else {
                            duelSceneMain.Duel.BattleConfig.EnableTrigger = true;
                            Debug.Log("트리거 활성화");
                        }

                        CloseDebugMenu();
                    }, Color.cyan
                );
            }

            #endregion

            #region AutoQualityChange
            // The next four buttons are added whatever isDebugUsable is.
            debugPanelScrollView.RegisterButton(
                "Toggle Debug Info",
                () => {
                    DebugInfoCanvasController debugInfoCanvasController = GameSystem.FindModule<DebugInfoCanvasController>();
                    debugInfoCanvasController.ToggleDisplay();
                },
                buttonColor: Color.cyan
            );

            debugPanelScrollView.RegisterButton(
                "Toggle Log",
                () => {
                    LogCanvasController.ToggleDisplay();
                },
                buttonColor: Color.cyan
            );
            // The config key stores the inverse of the toggle, so the button starts ON when
            // "DisableAutoQualityChange" is false; a press to OFF writes true to that key.
            RegisterToggleButton(
                debugPanelScrollView,
                "AutoQualityChange",
                Color.magenta,
                value => { GameSystem.Config.SetBool("DisableAutoQualityChange", !value); },
                !GameSystem.Config.GetBool("DisableAutoQualityChange")
            );
            debugPanelScrollView.RegisterButton(
                "Restart Game",
                () => { RestartManager.Restart(); },
                buttonColor: Color.magenta
            );
            #endregion
            #region AllOutAttack
            // Each battle-line toggle starts OFF and flips its option group on the user's
            // all-out-attack option module.
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_LeaderPopup",
                new[] {
                    BattlelineAttackType.UseLeaderPopup
                },
                Color.red);
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_GroupCutIn",
                new[] {
                    BattlelineAttackType.UseGroupPanel
                },
                Color.red);
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_SideCutIn",
                new[] {
                    BattlelineAttackType.UseSideCutIn
                },
                Color.red);
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_CharacterPanel",
                new[] {
                    BattlelineAttackType.UseLastCharacterPanel
                },
                Color.red);
            // One toggle drives the four lettering options together, so they always share the same
            // value.
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_Lettering",
                new[] {
                    BattlelineAttackType.UseInitiationOnomatopoeic,
                    BattlelineAttackType.UseAttackCountOnomatopoeic,
                    BattlelineAttackType.UseOnomatopoeicEffect,
                    BattlelineAttackType.UseSmashOnomatopoeic
                },
                Color.red);
            RegisterBattleLineAttackOptionToggle(
                debugPanelScrollView,
                "BLA_AtkCounter",
                new[] {
                    BattlelineAttackType.UseAttackCount
                },
                Color.red);
            // Sets up a fixed test state: it locks the user options and sets every
            // BattlelineAttackType to false, queues TurnSkip AI for the opponent, and makes the
            // opponent ignore damage.
            debugPanelScrollView.RegisterButton("BLA TestSetting",
                () => {
                    var userOption = GameSystem.FindModule<AllOutAttackOptionModule>();
                    // The lock is set before the options are written; the per-type toggles also
                    // set LockOption to true after writing.
                    userOption.LockOption = true;
                    // Goes over every value of the enum, so any option added to
                    // BattlelineAttackType is also cleared here.
                    foreach (BattlelineAttackType optionType in Enum.GetValues(typeof(BattlelineAttackType))) {
                        Debug.Log($"{optionType}: {false}");
                        userOption.SetOption(optionType, false);
                    }

                    var duel = GameSystem.FindModule<DuelModule>();
                    // The AI change is queued as a duel action, while ignore-damage is set
                    // directly on the opponent player object.
                    duel.AddDuelAction(new EvtaRel.Duel.Action.SetAIScript(
                        duelSceneMain.MyPlayerNo,
                        duelSceneMain.OpponentPlayerNo,
                        AIMode.TurnSkip));
                    Debug.Log($"AIMode: {AIMode.TurnSkip}");
                    duelSceneMain.Duel.OpponentPlayer.SetIgnoreDamage(true);
                    Debug.Log($"OpponentIgnoreDamage: {true}");
                }, Color.magenta);

            #endregion
        }

        /// <summary>
        /// Wraps RegisterToggleButton with a callback that writes the same value to each listed
        /// option and then sets LockOption; the initial value is left at its default of false, so
        /// these buttons first show OFF.
        /// </summary>
        void RegisterBattleLineAttackOptionToggle(
            DebugPanelScrollView debugScrollView,
            string buttonName,
            BattlelineAttackType[] optionsToToggle,
            Color buttonColor) {

            Action<bool> onToggle = value => {
                var userOption = GameSystem.FindModule<AllOutAttackOptionModule>();
                foreach (BattlelineAttackType optionType in optionsToToggle) {
                    userOption.SetOption(optionType, value);
                }
                userOption.LockOption = true;
            };

            RegisterToggleButton(debugScrollView, buttonName, buttonColor, onToggle);
        }

        /// <summary>
        /// Keeps the toggle state in toggleButtonValueCaches and not in the button, so the click
        /// handler reads the cache, flips it, relabels the button, then calls onToggle with the new
        /// value.
        /// </summary>
        void RegisterToggleButton(
            DebugPanelScrollView debugScrollView,
            string buttonName,
            Color buttonColor,
            Action<bool> onToggle,
            bool initialValue = false) {

            // The initial value must be stored before the click handler can run, since the handler
            // indexes the dictionary by this name.
            toggleButtonValueCaches[buttonName] = initialValue;

            debugScrollView.RegisterButton(
                buttonName,
                () => {
                    // Example: with initialValue true the label reads "AutoQualityChange ON"; a
                    // press stores false, relabels to "AutoQualityChange OFF" and calls
                    // onToggle(false).
                    bool nextValue = !toggleButtonValueCaches[buttonName];
                    toggleButtonValueCaches[buttonName] = nextValue;
                    SetToggleButtonText(debugScrollView, buttonName, nextValue);
                    onToggle?.Invoke(nextValue);
                },
                buttonColor);

            // Sets the label after registration, so GetButton can find the button that was just
            // created.
            SetToggleButtonText(debugScrollView, buttonName, initialValue);
        }

        /// <summary>
        /// Looks the button up by its registered name and sets the first child Text to the name
        /// followed by ON or OFF; an unknown name changes nothing.
        /// </summary>
        void SetToggleButtonText(DebugPanelScrollView debugScrollView, string buttonName, bool value) {
            var button = debugScrollView.GetButton(buttonName);
            if (button != null) {
                var buttonText = button.GetComponentInChildren<Text>();
                buttonText.text = $"{buttonName} {(value ? "ON" : "OFF")}";
            }
        }

        /// <summary>
        /// Saves the live duel state together with the scene parameter taken from the main module.
        /// </summary>
        void SaveDuel() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            DuelSceneParameter parameter = GameSystem.FindModule<DuelSceneMainModule>().DuelSceneParameter;
            DuelSnapshot.SaveCurrentDuel(duelModule.Duel, parameter);
        }

        /// <summary>
        /// Unlike SaveDuel, only the scene parameter is passed, not the live duel.
        /// </summary>
        void SaveReplayDuel() {
            DuelSceneParameter parameter = GameSystem.FindModule<DuelSceneMainModule>()
                .DuelSceneParameter;
            DuelSnapshot.SaveReplayDuel(parameter);
        }
        void LoadDuel() {
            DuelSnapshot.LoadJsonDuel();
        }
        /// <summary>
        /// Always replays from PlayerNo.Player1's side; isShowHandCard is forwarded as it is.
        /// </summary>
        void ReplayDuel(bool isShowHandCard = false) {
            DuelSnapshot.ReplayJsonDuel(PlayerNo.Player1, isShowHandCard);
        }
        /// <summary>
        /// Puts the scene into remove mode and highlights the slots that can be removed, so the
        /// user picks the character next.
        /// </summary>
        void ForceRemove() {
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            duelSceneMain.EnableRemoveMode();
            duelSceneMain.UpdateSlotGlowForForceRemoveCharacter();
        }

        /// <summary>
        /// Queues the forced win for the local player first, then skips 60 seconds of presentation.
        /// </summary>
        void ForceWin() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duelSceneMain.MyPlayerNo));
            Presentation.Scheduler.Skip(60.0f);
        }

        /// <summary>
        /// Same win action as ForceWin without the presentation skip.
        /// </summary>
        void ForceWinAfterPresentation() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duelSceneMain.MyPlayerNo));
        }

        /// <summary>
        /// Here the order is the reverse of ForceWin: the 60-second presentation skip comes before
        /// the give-up call.
        /// </summary>
        void GiveUpDuel() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            Presentation.Scheduler.Skip(60.0f);
            duelModule.GiveUpDuel();
        }

        void GiveUpDuelAfterPresentation() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            duelModule.GiveUpDuel();
        }

        /// <summary>
        /// Ends the battle by queuing an action that sets the opponent's HP to zero.
        /// </summary>
        void EndBattle() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            duelModule.AddDuelAction(new EvtaRel.Duel.Action.SetPlayerHpZeroDebug(duelSceneMain.OpponentPlayerNo));
        }

        void Skip5Seconds() {
            Presentation.Scheduler.Skip(5);
        }

        /// <summary>
        /// SpeedUp passes 2 and SpeedDown passes 0.5 to MultiplySpeed; SpeedReset clears the
        /// change.
        /// </summary>
        void SpeedUp() {
            Presentation.Scheduler.MultiplySpeed(2);
        }

        void SpeedDown() {
            Presentation.Scheduler.MultiplySpeed(0.5f);
        }

        void SpeedReset() {
            Presentation.Scheduler.ResetSpeed();
        }

        /// <summary>
        /// Does something only on the local player's turn during MainPhase; otherwise the click has
        /// no effect.
        /// </summary>
        void SkipWave() {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            if (duelModule.Duel.TurnSide == duelSceneMain.MyPlayerNo &&
                duelModule.Duel.Phase == Phase.MainPhase) {
                // Queues two executions in order: skip the wave, then set the phase to the one
                // GetNextPhase returns now, while the actions are being queued.
                PlayerNo tempPlayer = duelSceneMain.MyPlayerNo;
                duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddExecutionScript(duelSceneMain.MyPlayerNo,
                    new EvtaRel.Duel.Execution.SkipWave()));
                duelModule.AddDuelAction(new EvtaRel.Duel.Action.AddExecutionScript(duelSceneMain.MyPlayerNo,
                    new EvtaRel.Duel.Execution.SetPhase(tempPlayer, duelModule.Duel.GetNextPhase())));
                // Skips 10 seconds of presentation after the two actions are queued.
                Presentation.Scheduler.Skip(10f);
            }
        }

        /// <summary>
        /// Works through the module found in GameSystem and not through this, then shows the search
        /// panel set up for characters of the given player.
        /// </summary>
        void ShowCharacterSearchMenu(PlayerNo playerNo) {
            DebugMenuController debugMenuController = GameSystem.FindModule<DebugMenuController>();
            debugMenuController.devModule.IsEnabled = false;
            debugMenuController.debugMenu.SetActive(true);
            debugMenuController.scrollView.SetActive(false);
            debugMenuController.characterSearch.SetActive(true);
            debugMenuController.changeAIMode.SetActive(false);
            debugMenuController.changeIngameState.SetActive(false);
            debugMenuController.characterSearch.GetComponent<SearchBox>().InitCharacterSearch(playerNo);
        }

        /// <summary>
        /// Uses the same characterSearch panel and SearchBox as the character search; only
        /// InitCardSearch differs.
        /// </summary>
        void ShowCardSearchMenu(PlayerNo playerNo) {
            DebugMenuController debugMenuController = GameSystem.FindModule<DebugMenuController>();
            debugMenuController.devModule.IsEnabled = false;
            debugMenuController.debugMenu.SetActive(true);
            debugMenuController.scrollView.SetActive(false);
            debugMenuController.characterSearch.SetActive(true);
            debugMenuController.changeAIMode.SetActive(false);
            debugMenuController.changeIngameState.SetActive(false);
            debugMenuController.characterSearch.GetComponent<SearchBox>().InitCardSearch(playerNo);
        }

        /// <summary>
        /// Fills the AI panel with the player's current AIMode, read from the duel's AIPlayer, so
        /// the panel starts on the mode in use.
        /// </summary>
        void ShowChangeAIModeMenu(PlayerNo playerNo) {
            scrollView.SetActive(false);
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            AIPlayer aiPlayer = duelModule.Duel.GetAIPlayer(playerNo);
            changeAIMode.SetActive(true);
            changeAIMode.transform.GetComponent<ChangeAIMode>().UpdateAIModeMenu(playerNo, aiPlayer.AIMode);
        }
        
        /// <summary>
        /// This and the next two methods hide the button list, show one panel and ask its component
        /// to refresh before the user sees it.
        /// </summary>
        void ShowChangeIngameStateMenu() {
            scrollView.SetActive(false);
            changeIngameState.SetActive(true);
            changeIngameState.transform.GetComponent<ChangeIngameState>().UpdateIngameStateMenu();
        }

        void ShowChangeIngamePlayerStateMenu() {
            scrollView.SetActive(false);
            changeIngamePlayerState.SetActive(true);
            changeIngamePlayerState.transform.GetComponent<ChangeIngamePlayerState>().UpdateChangeIngamePlayerStateMenu();
        }

        void ShowChangeFieldStateMenu() {
            scrollView.SetActive(false);
            changeFieldState.SetActive(true);
            changeFieldState.transform.GetComponent<ChangeFieldState>().UpdateFieldStateMenu();
        }

        /// <summary>
        /// Skips all running cutscenes through the cutscene controller module.
        /// </summary>
        void SkipCutscene() {
            Cutscene.CutsceneController cuscceneController = GameSystem.FindModule<Cutscene.CutsceneController>();
            cuscceneController.SkipAll();
        }

        /// <summary>
        /// The end-phase action is built by the duel itself and queued through DuelModule.
        /// </summary>
        void EndPhase() {
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();
            EvtaRel.Duel.Duel duel = duelSceneMain.Duel;
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            duelModule.AddDuelAction(duel.CreateEndPhaseAction());
        }

        /// <summary>
        /// Example: with 3 resources and the default delta of 10 the action sets the count to 13,
        /// an absolute value worked out from the count read now, not a relative change.
        /// </summary>
        void AddResource(int delta = 10) {
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            int resourceCount = duelModule.Duel.UserPlayer.ResourceCount;
            EvtaRel.Duel.Action.DuelActionSetResourceDebug duelAction =
                new EvtaRel.Duel.Action.DuelActionSetResourceDebug(duelModule.Duel.MyPlayerNo, resourceCount + delta);
            duelModule.AddDuelAction(duelAction);
            // The hand module is told to update which cards are disabled after the change is
            // queued.
            MyPlayerHandModule myPlayerHandModule = GameSystem.FindModule<MyPlayerHandModule>();
            myPlayerHandModule.UpdateDisable();
        }

        /// <summary>
        /// Builds and starts a PVE duel directly in the duel scene, using sample decks and two
        /// fixed leaders; it stops and logs an error when the AssetBundleSimulator config is false,
        /// and an absent setting counts as true.
        /// </summary>
        void StartDuel(PlayerNo myPlayerNo) {
            if (!GameSystem.Config.GetBool("AssetBundleSimulator", true)) {
                Debug.LogError("Config의 AssetBundleSimulator가 true여야 듀얼씬에서 바로 듀얼을 시작할 수 있습니다.");
                return;
            }
            // DB and the bundle-related modules are initialised before the duel modules are
            // created and registered.
            DB.PreAssetBundleInit();
            GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>().InitRelatedModulesAfterSettleAppBundles();
            GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>().InitRelatedModulesAfterSettleOtherBundles();
            GameObject frontLayer = GameObject.Find("Front Layers");

            var modules = DuelFactory.CreateDuelModules(DuelType.PVE);
            foreach (IModule module in modules) {
                GameSystem.RegisterModule(module, ModulePriority.Default);
            }

            // Reads the opponent AI mode from config and converts it with ConvertConfigModeString.
            AIMode opponentAiMode = GameSystem.Config.Get("OpponentAIMode").ConvertConfigModeString();
            int hp = 1000;
            DB.CommonConstants.TryGetValue("LeaderHpDefault", out hp);
            EvtaRel.Duel.Leader myLeaderPet = DB.LeaderDataRepository.CreateLogicLeader(
                "SpiderManPeterParker",
                DB.LeaderDataRepository.Find("SpiderManPeterParker").DefaultHp,
                true, null);
            EvtaRel.Duel.Leader oppLeaderPet = DB.LeaderDataRepository.CreateLogicLeader(
                "BlackPantherTChalla",
                DB.LeaderDataRepository.Find("BlackPantherTChalla").DefaultHp,
                true, null);
            // Example: with myPlayerNo Player1 the local side gets Smart and the other side gets
            // the config mode; with any other value the local side gets the config mode and the
            // other side gets Disable.
            AIMode myAiMode = myPlayerNo != PlayerNo.Player1 ? opponentAiMode : AIMode.Smart;
            AIMode oppPet = myPlayerNo != PlayerNo.Player1 ? AIMode.Disable : opponentAiMode;
            DuelSceneParameter parameter = new DuelSceneParameter();
            // Each array is ordered like the leaders: local leader first, opponent leader second;
            // both HPs use hp.
            DuelParameter duelParameter = DuelParameterFactory.Create(DuelType.PVE, myPlayerNo, new EvtaRel.Duel.Leader[] {
                    myLeaderPet,
                    oppLeaderPet,
                },
                new int[] { hp, hp },
                new DeckInfo[] {
                    DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName1),
                    DB.InitialDeckDataRepository.Get(InitialDeckDataRepository.SampleDeckName2)
                },
                new AIMode[] {
                    myAiMode,
                    oppPet
                },
                new AIScore[] {
                    DB.AIDataRepository.GetAIScore(myAiMode),
                    DB.AIDataRepository.GetAIScore(oppPet)
                },
                0,
                new int[] { 6, 6 },
                2);
            // InitDuel must come before StartDuel, and the effect preload starts only once the
            // duel has started.
            DuelFactory.InitDuel(duelParameter, parameter);
            DuelFactory.StartDuel();
            Chore.Execute(PreloadAsync());
            MyPlayerHandModule myPlayerHand = GameSystem.FindModule<MyPlayerHandModule>();
            // Only when a hand module exists are the local deck's cards turned into (name, level)
            // pairs, preloaded, and the preload closed with PreloadEnd.
            if (myPlayerHand != null) {
                List<EvtaRel.CardInfo> cards = duelParameter.GetDeckInfo(duelParameter.MyPlayerNo)
                    .Cards;
                List<KeyValuePair<string, int>> args = cards.Convert(cardInfo => {
                    EvtaRel.CardInfo card = (EvtaRel.CardInfo)cardInfo;
                    return new KeyValuePair<string, int>(card.CardName, card.Level);
                })
                    .ToList();
                myPlayerHand.Preload(args);
                myPlayerHand.PreloadEnd();
            }

            // Starts the default combat playlist and loads the shared battle sound bundle and the
            // voices of both leaders.
            SoundModule soundModule = GameSystem.FindModule<SoundModule>();
            SoundModule.PlayMainDuelPlaylist(SoundModule.ConvertPlaylistEnum(Playlist.CombatDefault));
            soundModule.LoadByBundleName("UsedInDuel", "sounds/prefabs/dynamic/battlecommon");
            soundModule.PreloadVoices(new List<string> { "SpiderManPeterParker", "BlackPantherTChalla" });
        }

        /// <summary>
        /// Makes sure a scene-load module is registered, then calls onLoadComplete once: at once if
        /// a MasterAudio instance already exists, otherwise after "SoundScene" has loaded and the
        /// sound modules are registered.
        /// </summary>
        public static IEnumerator LoadSoundScene(Action onLoadComplete) {
            var sceneLoadModule = GameSystem.FindModule<MVSceneLoadModule>();
            if (sceneLoadModule == null) {
                sceneLoadModule = new MVSceneLoadModule();
                GameSystem.RegisterModule(sceneLoadModule, ModulePriority.Default);
            }

            if (MasterAudio.SafeInstance) {
                onLoadComplete?.Invoke();
            } else {
                sceneLoadModule.Load("SoundScene", loadSubModuleSync: true);
                // Waits for the LoadCompleted message for "SoundScene" before the modules that
                // need that scene are registered.
                yield return WaitFor.Message<MVSceneLoadModule.LoadCompleted>("SoundScene");
                GameSystem.RegisterModule(new SoundSceneController(), ModulePriority.Default);
                GameSystem.RegisterModule(new SoundModule(), ModulePriority.Default);
                // Empty scenes are removed before onLoadComplete is called.
                SceneManagerEx.RemoveEmptyScenes();
                onLoadComplete?.Invoke();
            }
        }
        
        /// <summary>
        /// Clicking the open button does not open the debug menu itself; it dispatches an
        /// OpenOptionMenu message marked as a duel and plays the click sound at the button.
        /// </summary>
        void OnClickDebugPanel() {
            var message = new ModalModule.OpenOptionMenu();
            message.IsDuel = true;
            message.Dispatch();
            SoundModule.PlayUISound(UISound.Click, this.open.gameObject);
        }
    }
}
