/*
 * Drives popups the way the player would: a message is dispatched or a button is clicked, then the
 * test waits for the popup type to be shown and compares game objects to prove that each requested
 * popup is a separate object. The attendance test goes from a weekly attendance reward through a
 * daily mission reward to the level-up popup. The options tests open the coupon or test-menu popup
 * from the options popup. They check that the options popup keeps the same instance, and that an
 * already open notice is not reused for the test menu.
 */
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.DailyMission;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace Program.Tests.Popups
{
    /// <summary>
    /// An open popup is of its own kind only: the next kind asked for opens a popup of its own.
    /// </summary>
    public class PopupKindTests : TestHost
    {
        [Fact]
        public void AfterAnAttendanceClaimTheLevelUpPopupOpens()
        {
            Wait(() => Shown<AttendanceCheckPopup_new>() != null);
            var check = Shown<AttendanceCheckPopup_new>();
            // Today's weekly slot, as its button sends it.
            var info = GameSystem.FindModule<AttendanceCheckModule>().FindRewardInfo(AttendanceRewardType.Weekly);
            // Sends the weekly reward request directly, filled from the module's reward info for
            // the current slot, instead of clicking the check popup's button.
            new AttendanceCheckMessage.RequestReward { IsWeekly = true, RewardNameKey = info.RewardNameKey, currentIndex = info.CurrentIndex }.Dispatch();
            Wait(() => Shown<AttendanceRewardPopup>() != null);
            // Fails if the reward was shown by reusing the attendance check popup's object.
            Assert.NotSame(check.gameObject, Shown<AttendanceRewardPopup>().gameObject);
            Click(Shown<AttendanceRewardPopup>(), "Button_Ok");
            // The reward popup must be gone before the mission step, so that the next waits only
            // match popups opened by that step.
            Wait(() => Shown<AttendanceRewardPopup>() == null);

            // A stage won today: its mission's exp ends level 1.
            User.Document.Write("dailyMission", "DailyWinStage", new JObject { ["missionName"] = "DailyWinStage", ["progress"] = 1, ["rewardedTime"] = null });
            // Progress 1 with a null rewardedTime leaves the mission ready to claim; its reward
            // comes in a mail reward popup, and confirming that popup grants the exp.
            new OpenMissionRewards { Name = "DailyWinStage" }.Dispatch();
            Wait(() => Shown<MailRewardPopup>() != null);
            Click(Shown<MailRewardPopup>(), "Button_Confirm");
            Wait(() => Shown<UserLevelUpPopup>() != null);
            // The level shown after the confirm: level 1 plus the mission's exp gives "2".
            Assert.Equal("2", Shown<UserLevelUpPopup>().transform.Find("TopMessageGroup/LevelGroup/NumberText").GetComponent<Text>().text);
        }
    }

    public class OptionsCouponTests : Daily.DailyTestBase
    {
        [Fact]
        public void TheOptionsCouponOpensItsOwnPopupAndTheOptionsStay()
        {
            // Opens the options menu as if the player had clicked, so that it is handled like a
            // click.
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            var options = Shown<OptionPopup>();
            Click(options, "Button_InputCoupon");
            Wait(() => Shown<InputCouponPopup>() != null);
            var coupon = Shown<InputCouponPopup>();
            Assert.NotSame(options.gameObject, coupon.gameObject);

            // The coupon code is typed into the field before OK, because OK submits whatever the
            // field holds.
            coupon.transform.Find("InputField").GetComponent<InputField>().text = "WELCOME2020";
            Click(coupon, "Button_OK");
            // Both must hold at once: the coupon popup has closed and its reward has opened.
            Wait(() => Shown<MailRewardPopup>() != null && Shown<InputCouponPopup>() == null);
            // The options popup is the same instance as before the coupon, so it was neither
            // closed nor rebuilt.
            Assert.Same(options, Shown<OptionPopup>());
        }
    }

    /// <summary>
    /// The options' test menu button opens the test menu over another open popup (the
    /// renewal's notice), with the debug features on.
    /// </summary>
    public class OptionsTestMenuTests : Daily.DailyTestBase
    {
        [Fact]
        public void WithTheRenewalsNoticeOpenTheOptionsTestMenuOpens()
        {
            Wait(() => Shown<DecomposeNoticePopup>() != null);
            var notice = Shown<DecomposeNoticePopup>();
            // The Dev feature matrix is loaded before the options open, so the options popup
            // offers its Button_DevMenu.
            GameSystem.Config.Load("FeatureMatrix=Dev");
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            Click(Shown<OptionPopup>(), "Button_DevMenu");
            Wait(() => Shown<TestMenuPopup>() != null);
            // The test menu is its own object and not the renewal notice that is already shown.
            Assert.NotSame(notice.gameObject, Shown<TestMenuPopup>().gameObject);
        }
    }
}
