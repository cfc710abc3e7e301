/*
 * Turns server connection failures into either an immediate recovery or a system dialog, and
 * offers a data reset when the user token is invalid. The pause handler records when the app was
 * paused and resumed. OnServerConnectFail reads those fields and resets them. It recovers without
 * asking only when the failure arrives less than a minute after a resume and is not a server kick.
 * The session repair path keeps its waiting chore in waitSessionRepair so that a later failure can
 * cancel it before any dialog is shown.
 */
using System;
using System.Collections;
using ZenviRen;
using SELRINOR.Network;
using EvtaRel;
using DG.Tweening;
using Newtonsoft.Json;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using ZenviRen.AssetBundle;
using ZenviRen.Connect;
using ZenviRen.UI.Modal;
using Melvezo;
using SELRINOR.Network;
using Random = UnityEngine.Random;

namespace ZenviRen
{
    public class NoticeBoardModule : Module
    {
        private const FrameColor FRAME_COLOR = FrameColor.GrayBlue;

        /// <summary>
        /// Handle of the running WaitSessionRepairChore. It stays set until that chore sees the
        /// connection engaged, and a new connection failure cancels and clears it first.
        /// </summary>
        private Chore waitSessionRepair;

        /// <summary>
        /// Set on pause and cleared only by OnServerConnectFail, so a failure that comes after a
        /// pause and resume still sees it true.
        /// </summary>
        private bool paused = false;
        /// <summary>
        /// UTC time of the last resume. DateTime.MinValue means there has been no resume since the
        /// last failure was handled, which makes the elapsed time huge and rules out instant
        /// recovery.
        /// </summary>
        DateTime resumeTime = DateTime.MinValue;

        [Handler]
        private IEnumerator OnServerConnectFail(ConnectionErrorOccur msg)
        {
            // Polls every 0.1 s, so nothing below runs until AssetBundleManager reports ready.
            while (AssetBundleManager.IsReady == false)
            {
                yield return WaitFor.Seconds(0.1f);
            }
                
            if (waitSessionRepair != null)
            {
                waitSessionRepair.Cancel();
                waitSessionRepair = null;
            }

            // Removes every popup, system ones included, so no earlier dialog, such as the session
            // repair message, stays on screen under the new one.
            new ModalModule.CloseAllPopup { IncludeSystemPopup = true }.Dispatch();

            if (paused)
            {
                paused = false;
                // Example: a resume at 10:00:00 UTC with the failure handled at 10:00:40 gives 40
                // s, which is under a minute, so recovery is instant unless the server kicked the
                // player. At 10:01:30 the notice is shown instead.
                var deltaTime = DateTime.UtcNow - resumeTime;
                resumeTime = DateTime.MinValue;

                if (deltaTime.TotalMinutes < 1.0 && msg.ErrorCode != ConnectionError.KickedByServer)
                {
                    InstantReconnect(msg.ErrorCode, msg.Code);
                    yield break;
                }
            }

            ShowReconnectNotice(msg.ErrorCode, msg.Code);
        }

        /// <summary>
        /// Recovers without a prompt. A handshake failure outside StartScene switches to the
        /// Reconnect state, a server kick does the same, and a failed session repair retries the
        /// repair. In StartScene a handshake failure only gets a message with no confirm action,
        /// and other errors do nothing.
        /// </summary>
        private void InstantReconnect(ConnectionError errorCode, int detailCode)
        {
            Debug.LogWarning($"InstantReconnect {errorCode}:{detailCode}");

            switch (errorCode)
            {
                case ConnectionError.HandshakeFailed:
                    if (SceneManager.GetActiveScene().name == $"StartScene")
                    {
                        // Same combined code as built in ShowReconnectNotice.
                        var completeErrCode = (int)errorCode * 100 + detailCode;
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") + $"({completeErrCode})",
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        OnReconnectButton();
                    }
                    break;
                case ConnectionError.KickedByServer:
                    OnReconnectButton();
                    break;
                case ConnectionError.SessionRepairFailed:
                    OnSessionRepairButton();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows one system popup for the error, with the combined code appended in parentheses,
        /// and attaches what confirming does. Error values with no case show nothing.
        /// </summary>
        private void ShowReconnectNotice(ConnectionError errorCode, int detailCode)
        {
            // The error's enum value times 100 plus the detail code. For example, enum value 3
            // with detail 7 gives 307.
            var completeErrCode = (int)errorCode * 100 + detailCode;
            switch (errorCode)
            {
                case ConnectionError.HandshakeFailed:
                    var curScene = SceneManager.GetActiveScene();
                    // In StartScene the dialog has no confirm action and only informs the player.
                    // Elsewhere, confirming switches to the Reconnect state.
                    if (curScene.name == $"StartScene")
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") + $"({completeErrCode})",
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6753") + $"({completeErrCode})",
                            ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                            OnConfirmAction = OnReconnectButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    break;
                case ConnectionError.KickedByServer:
                    // Detail codes 9 and 8 get a dialog whose confirm quits the application. Any
                    // other kick offers a reconnect.
                    if (detailCode == 9 || detailCode == 8)
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") + $"({completeErrCode})",
                            ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                            OnConfirmAction = OnQuitButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6714") + $"({completeErrCode})",
                            ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                            OnConfirmAction = OnReconnectButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }

                    break;

                case ConnectionError.SessionRepairFailed:
                    // Confirming retries the session repair and starts the chore that waits for
                    // it.
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6714") + $"({completeErrCode})",
                        ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                        OnConfirmAction = OnSessionRepairButton,
                        Color = FrameColor.GrayBlue,
                        IsSystemPopup = true
                    }.Dispatch();
                    break;
            }
        }

        [Handler]
        private void OnUserTokenInvalid(StartSceneModule.UserTokenInvalid msg)
        {
            // A ResetUserData feature value of 0 offers a dialog whose confirm wipes local data
            // and quits. Any other value only logs an error. This dialog is not flagged as a
            // system popup.
            if ((int)Melvezo.FeatureMatrix.Get("ResetUserData") == 0)
            {
                var reset = new ModalModule.OpenDialogueMessage
                {
                    Description = Data.DB.LocalizationDataRepository.TranslateText("Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/02AC6CC8"),
                    ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/StartScene/Root/Canvas/ResetUserDataButton/Text/2EEDBC84"),
                    OnConfirmAction = OnResetButton,
                    Color = FrameColor.GrayBlue
                };
                reset.Dispatch();
            }
            else
            {
                Debug.LogError("USER TOKEN INVALID");
            }
        }

        [Handler]
        private void HandleOnPause(Melvezo.InitialExecution.Paused msg)
        {
            // A pause sets the flag. A resume only stamps the time and leaves paused true for
            // OnServerConnectFail to read and clear.
            if (msg.Pause)
            {
                paused = true;
            }
            else
            {
                resumeTime = DateTime.UtcNow;
            }

            Debug.LogWarning($"PAUSED : {msg.Pause} {resumeTime.ToString()}");
        }

        private void OnQuitButton()
        {
            Application.Quit();
        }

        private void OnSessionRepairButton()
        {
            // Asks RPCModule to repair the session, then starts a chore that keeps input blocked
            // until the connection reports Engage.
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.TrySessonRepair();
            waitSessionRepair = Chore.Execute(WaitSessionRepairChore);
        }

        private IEnumerator WaitSessionRepairChore()
        {
            // Input stays blocked and the waiting message stays open until the loop below ends.
            new ModalModule.EnableInputBlock().Dispatch();

            new ModalModule.OpenDialogueMessage()
            {
                Description = Data.DB.LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6754"),
                Color = FrameColor.GrayBlue
            }.Dispatch();

            var rpc = GameSystem.FindModule<RPCModule>();

            // Polls once per frame with no timeout. Only reaching Engage, or a cancel from
            // OnServerConnectFail, ends the wait.
            while (rpc.State != SilvervineServerEngine.Connection.State.Engage)
            {
                yield return WaitFor.Update();
            }

            // Cleared before the popups close, so a later failure finds no chore to cancel.
            waitSessionRepair = null;

            new ModalModule.CloseAllPopup { IncludeSystemPopup = true }.Dispatch();
            new ModalModule.DisableInputBlock().Dispatch();
        }

        private void OnReconnectInStartScene() { }

        private void OnReconnectButton()
        {
            // Recovery here does not reconnect directly; it hands over to the Reconnect state of
            // MVStateModule.
            new MVStateModule.SwitchToState(MVStateModule.State.Reconnect).Dispatch();
        }

        void OnResetButton()
        {
            // Deletes every PlayerPrefs key and calls DuelSnapshot.DeleteData before quitting, so
            // both happen before the process ends.
            PlayerPrefs.DeleteAll();
            DuelSnapshot.DeleteData();
            Application.Quit();
        }
    }
}
