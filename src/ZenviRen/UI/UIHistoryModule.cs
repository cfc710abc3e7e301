/*
 * Keeps a stack of navigation entries and handles the back key. Push, pop, clear and refresh
 * messages change or re-read the stack, and a push or a completed state switch dispatches
 * UpdateHistory describing the top entry. A coroutine started at registration checks Escape every
 * frame. In priority order it ignores the key during tutorials or scene transitions, closes the
 * current popup, pops history, or offers to quit or leave a duel. Two lock flags set through
 * SetBackButton block popup closing and history popping separately.
 */
using UnityEngine;
using Melvezo;
using System.Collections.Generic;
using System;
using ZenviRen;
using System.Collections;
using UnityEngine.Events;
using System.Linq;
using EvtaRel.Data;
using ZenviRen.UI;
using static ZenviRen.Data.DB;
using static Melvezo.ToyModule;
using ZenviRen.Cutscene;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI
{
    public class UIHistoryModule : Module
    {
        /// <summary>
        /// One entry per pushed screen. OnBack, when set, replaces the default return to the main
        /// menu on pop.
        /// </summary>
        public class HistoryData
        {
            public string Name;
            public string NameKey;
            public bool IsHideBackButton;
            public Action OnBack;
        }

        public class PushHistory : MessageBase
        {
            public string Name;
            public string NameKey;
            public bool IsHideBackButton;
            public Action OnBack;
        }
        public class PopHistory : MessageBase
        {
        }
        public class UpdateHistory : MessageBase
        {
            public string Name;
            public string NameKey;
            public bool IsHideBackButton;
        }
        public class ClearHistory : MessageBase
        {
        }

        /// <summary>
        /// Asks for the top entry to be announced again without changing the stack.
        /// </summary>
        public class CallUpdateHistory : MessageBase
        {

        }

        public class SetBackButton : MessageBase
        {
            /// <summary>
            /// Nullable so that one message can change one lock and leave the other as it is.
            /// </summary>
            public bool? LockSceneTranslate;
            public bool? LockPopupClose;
        }

        [Injection]
        MVStateModule mvStateModule;
        [Injection]
        ZenviRen.Presentation.SceneTransition sceneTransition;
        [Injection]
        TutorialModule tutorialModule;
        [Injection]
        ModalModule modalModule;

        /// <summary>
        /// Both start false and only SetBackButton changes them.
        /// </summary>
        bool LockSceneTranslate;
        bool LockPopupClose;

        Stack<HistoryData> historyStack = new Stack<HistoryData>();

        public override void OnRegistered()
        {
            base.OnRegistered();
            // Starts the back-key loop once; its loop has no exit of its own.
            Chore.Execute(BackButtonChore);
        }


        [Handler]
        void OnHandler(PushHistory msg)
        {
            historyStack.Push(new HistoryData
            {
                Name = msg.Name,
                NameKey = msg.NameKey,
                IsHideBackButton = msg.IsHideBackButton,
                OnBack = msg.OnBack,
            });

            // Announces the new top entry at once so listeners see it.
            new UpdateHistory
            {
                Name = msg.Name,
                NameKey = msg.NameKey,
                IsHideBackButton = msg.IsHideBackButton
            }.Dispatch();
        }

        [Handler]
        void OnHandler(PopHistory msg)
        {
            // Popping an empty stack gives null, which takes the same path as an entry without
            // OnBack.
            var current = historyStack.Count <= 0 ? null : historyStack.Pop();

            if(current == null || current.OnBack == null)
            {
                // With no custom handler the whole history is dropped and the game returns to the
                // main menu, so a later back press finds an empty stack.
                historyStack.Clear();
                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();

                // The extra message is sent only when the popped entry's Name equals this literal.
                if(current != null && current.Name.IsNullOrEmpty() == false && current.Name == "Campain")
                {
                    var createTapjoyPlacement = new CreateTapjoyPlacement();
                    createTapjoyPlacement.placementID = "EnterLobby2";
                    createTapjoyPlacement.Dispatch();
                }
            }
            else
            {
                // The entry is already off the stack. No UpdateHistory is sent here, so the
                // announced top changes only if OnBack or a later state switch sends one.
                current.OnBack();
            }
        }

        [Handler]
        void OnHandler(ClearHistory msg)
        {
            historyStack.Clear();
        }

        [Handler]
        void OnHandler(CallUpdateHistory msg)
        {
            SendUpdateHistory();
        }

        [Handler]
        void OnHandler(SetBackButton msg)
        {
            if(msg.LockSceneTranslate.HasValue)
            {
                LockSceneTranslate = msg.LockSceneTranslate.Value;
            }
            
            if(msg.LockPopupClose.HasValue)
            {
                LockPopupClose = msg.LockPopupClose.Value;
            }

            Debug.Log("Set BackButton LockSceneTranslate: " + LockSceneTranslate + " LockPopupClose:" + LockPopupClose);
        }

        [Handler]
        void OnHandler(MVStateModule.StateSwitchComplete msg)
        {
            // Announces the top entry again after each state switch; an empty stack sends nothing.
            SendUpdateHistory();
        }

        void SendUpdateHistory()
        {
            var current = historyStack.Count <= 0 ? null : historyStack.Peek();
            if(current == null)
            {
                return;
            }

            new UpdateHistory
            {
                Name = current.Name,
                NameKey = current.NameKey,
                IsHideBackButton = current.IsHideBackButton
            }.Dispatch();
        }

        IEnumerator BackButtonChore()
        {
            while(true)
            {
                // Yields first, so the key is tested once per frame.
                yield return null;
                if(Input.GetKeyDown(KeyCode.Escape))
                {
                    // Tutorial states swallow the key entirely, ahead of every later branch.
                    if (JoinBattleLineModule.IsTutorial || (tutorialModule.HideBackButton()))
                    {
                        
                    }
                    else
                    {
                        // Back presses during a scene transition are dropped.
                        if (sceneTransition.InTransition())
                        {

                        }
                        else
                        {
                            var popup = modalModule.GetCurrentPopup();
                            // An open popup that accepts the back key takes priority over history.
                            // A popup with UseBackButton false falls through to history handling.
                            if (popup != null && popup.UseBackButton)
                            {
                                if (LockPopupClose)
                                {

                                }
                                else
                                {
                                    Debug.Log("Click Popup BackButton");
                                    var request = new ClosePopupRequest
                                    {
                                        Popup = popup,
                                        ByBackButton = true
                                    };
                                    // While the coroutine waits for the close reply, no further
                                    // Escape is read, so repeated presses cannot queue several
                                    // close requests.
                                    yield return WaitFor.Reply(request);
                                }
                            }
                            else if (historyStack.Count > 0)
                            {
                                // This lock blocks history popping but not the popup closing
                                // above.
                                if (LockSceneTranslate)
                                {

                                }
                                else
                                {
                                    Debug.Log("Click History BackButton");
                                    new PopHistory().Dispatch();
                                }
                            }
                            else
                            {
                                // With empty history on the main menu, the key offers to quit the
                                // application after confirmation.
                                if(mvStateModule.CurrentState == MVStateModule.State.MainMenu)
                                {
                                    new ModalModule.OpenDialogueMessage()
                                    {
                                        Description = LocalizationDataRepository.TranslateText("Text/Modal/GameExit"),
                                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                                        CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                                        OnConfirmAction = () =>
                                        {
                                            Application.Quit();
                                        }
                                    }.Dispatch();
                                }
                                else if(mvStateModule.CurrentState == MVStateModule.State.Duel)
                                {
                                    var duelModule = GameSystem.FindModule<DuelModule>();
                                    var duel = duelModule == null ? null : duelModule.Duel;
                                    var dialogueBase = GameObject.FindObjectOfType<DialogueBase>();
                                    
                                    // With no running duel, nothing happens.
                                    if(duel == null)
                                    {
                                        
                                    }
                                    else if(duel.Turn > 0)
                                    {
                                        // Once the duel has started (Turn above zero), the options
                                        // menu opens instead of leaving.
                                        new ModalModule.OpenOptionMenu()
                                        {
                                            IsDuel = true,
                                        }.Dispatch();
                                    }
                                    else if(dialogueBase != null && duel.DuelType == EvtaRel.Duel.DuelType.CampaignStage)
                                    {
                                        // At turn zero, leaving for the world map is offered only
                                        // in a campaign stage with a dialogue object in the scene;
                                        // other cases do nothing.
                                        new ModalModule.OpenDialogueMessage()
                                        {
                                            Description = LocalizationDataRepository.TranslateText("Text/Campain/BackToWorldMap"),
                                            ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                                            CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                                            OnConfirmAction = () =>
                                            {
                                                new MVStateModule.SwitchToWorldmap()
                                                {
                                                    // StageID is read when the dialog is confirmed,
                                                    // through the captured duel.
                                                    InitialStageID = duel.StageID
                                                }.Dispatch();
                                            }
                                        }.Dispatch();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
