using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Daily
{
    /// <summary>
    /// The options' account buttons (wired by the popup; shown for a platform sign-in,
    /// which the plain account SDK never has): logout restarts the program, which signs in again
    /// as the device's user; leaving also drops what the device keeps (its saved user), so the
    /// restarted program starts as a new device's, in the first-run tutorial.
    /// </summary>
    public class AccountTests : DailyTestBase
    {
        /// <summary>
        /// Clicks the options' button and runs the program through its restart, until it has
        /// signed in or started the first-run tutorial.
        /// </summary>
        void ClickInOptionsAndRestart(string button)
        {
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            Click(Shown<OptionPopup>(), button);
            Wait(() => !GameSystem.IsInitialized);
            Assert.Equal(PlayerPrefs.HasKey("UserToken"), button == "Button_AccountLogout");
            Wait(() => GameSystem.IsInitialized && (LoginModule.IsLoggedIn || GameSystem.FindModule<JoinBattleLineModule>() != null));
        }

        [Fact]
        public void LogoutRestartsAndSignsInAgainAsTheDevicesUser()
        {
            ClickInOptionsAndRestart("Button_AccountLogout");
            Assert.Equal(User.Id, GameSystem.FindModule<ServerDataModule>().UserId);
        }

        [Fact]
        public void LeavingDropsTheSavedUserAndRestartsAsANewDevice()
        {
            ClickInOptionsAndRestart("Button_LeaveAccount");
            Assert.False(LoginModule.IsLoggedIn);
            Assert.NotNull(GameSystem.FindModule<JoinBattleLineModule>());
        }
    }
}
