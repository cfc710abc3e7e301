using System.Linq;
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;
using KickReason = SilvervineServerEngine.KickReason;

namespace Program.Tests.Server
{
    /// <summary>
    /// A server error reaches the player. The program runs from the example's start scene
    /// to the main menu; the server then kicks the session, NoticeBoardModule shows its notice in
    /// ModalModule's popup, and the player's confirm reconnects through the Reconnect state back to
    /// the main menu.
    /// </summary>
    public class ReconnectTests : TestHost
    {
        static ConfirmCancelPopup OpenPopup()
        {
            var canvas = GameObject.Find("ModalCanvas");
            return canvas == null ? null : canvas.GetComponentsInChildren<ConfirmCancelPopup>().FirstOrDefault(popup => popup.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AKickShowsTheNoticeAndItsConfirmReconnectsToTheMainMenu()
        {
            var userId = ServerData.UserId;
            Entered.Clear();
            Server.Kick(User, KickReason.ServerShutdown);

            // The notice tells the player the code: KickedByServer (2) * 100 + the kick reason.
            Wait(() => OpenPopup() != null);
            var popup = OpenPopup();
            var texts = popup.GetComponentsInChildren<Text>(true).Select(text => text.text).ToList();
            Assert.Contains(texts, text => text.EndsWith("(" + (200 + (int)KickReason.ServerShutdown) + ")"));
            Assert.Empty(Entered);

            // The player confirms.
            popup.transform.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
            Wait(() => Entered.Contains(MVStateModule.State.MainMenu));

            Assert.Equal(new[] { MVStateModule.State.Reconnect, MVStateModule.State.MainMenu }, Entered);
            Assert.True(LoginModule.IsLoggedIn);
            Assert.Equal(userId, GameSystem.FindModule<ServerDataModule>().UserId);
            Assert.Null(OpenPopup());
        }
    }
}
