using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;
using KickReason = SilvervineServerEngine.KickReason;

namespace Program.Tests.Server
{
    /// <summary>
    /// Job 3: a server error reaches the player. The program runs from the example's start scene
    /// to the main menu; the server then kicks the session, NoticeBoardModule shows its notice in
    /// ModalModule's popup, and the player's confirm reconnects through the Reconnect state back to
    /// the main menu.
    /// </summary>
    public class ReconnectTests : IDisposable
    {
        readonly List<MVStateModule.State> completed = new List<MVStateModule.State>();

        public ReconnectTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        void RunUntil(Func<bool> until)
        {
            for (int i = 0; i < 600 && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        static ConfirmCancelPopup OpenPopup()
        {
            var canvas = GameObject.Find("ModalCanvas");
            return canvas == null ? null : canvas.GetComponentsInChildren<ConfirmCancelPopup>().FirstOrDefault(popup => popup.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AKickShowsTheNoticeAndItsConfirmReconnectsToTheMainMenu()
        {
            bool listening = false;
            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            RunUntil(() =>
            {
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m.State));
                    listening = true;
                }
                return completed.Contains(MVStateModule.State.MainMenu);
            });

            var login = GameSystem.FindModule<LoginModule>();
            var server = GameServer.Find(login.ServerAddress);
            var userId = GameSystem.FindModule<ServerDataModule>().UserId;
            completed.Clear();
            server.Kick(server.Users.Single(user => user.Id == userId), KickReason.ServerShutdown);

            // The notice tells the player the code: KickedByServer (2) * 100 + the kick reason.
            RunUntil(() => OpenPopup() != null);
            var popup = OpenPopup();
            var texts = popup.GetComponentsInChildren<Text>(true).Select(text => text.text).ToList();
            Assert.Contains(texts, text => text.EndsWith("(" + (200 + (int)KickReason.ServerShutdown) + ")"));
            Assert.Empty(completed);

            // The player confirms.
            popup.transform.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => completed.Contains(MVStateModule.State.MainMenu));

            Assert.Equal(new[] { MVStateModule.State.Reconnect, MVStateModule.State.MainMenu }, completed);
            Assert.True(LoginModule.IsLoggedIn);
            Assert.Equal(userId, GameSystem.FindModule<ServerDataModule>().UserId);
            Assert.Null(OpenPopup());
        }
    }
}
