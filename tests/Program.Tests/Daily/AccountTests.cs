using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 25, the options' account buttons (wired by the popup; shown for a platform sign-in,
    /// which the plain account SDK never has): logout restarts the program, which signs in again
    /// as the device's user; leaving also drops what the device keeps (its saved user), so the
    /// restarted program makes a new user.
    /// </summary>
    public class AccountTests : DailyTestBase
    {
        /// <summary>
        /// Clicks the options' button, runs the program through its restart and returns the user
        /// it signs in as afterwards.
        /// </summary>
        long ClickInOptionsAndSignIn(string button)
        {
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            Click(Shown<OptionPopup>(), button);
            Wait(() => !GameSystem.IsInitialized);
            Assert.Equal(PlayerPrefs.HasKey("UserToken"), button == "Button_AccountLogout");
            Wait(() => GameSystem.IsInitialized && LoginModule.IsLoggedIn);
            return GameSystem.FindModule<ServerDataModule>().UserId;
        }

        [Fact]
        public void LogoutRestartsAndSignsInAgainAsTheDevicesUser()
        {
            Assert.Equal(User.Id, ClickInOptionsAndSignIn("Button_AccountLogout"));
        }

        [Fact]
        public void LeavingDropsTheSavedUserAndRestartsAsANewDevice()
        {
            Assert.NotEqual(User.Id, ClickInOptionsAndSignIn("Button_LeaveAccount"));
        }
    }
}
