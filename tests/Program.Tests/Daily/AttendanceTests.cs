using System.Linq;
using EvtaRel;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Attendance: at the main menu the attendance popup opens with today's rewards
    /// unclaimed; the day's reward is claimed once and shown.
    /// </summary>
    public class AttendanceTests : DailyTestBase
    {
        [Fact]
        public void TodaysAttendanceRewardIsClaimedOnce()
        {
            var attendance = GameSystem.FindModule<AttendanceCheckModule>();
            Assert.True(attendance.IsRewardNotReceived(AttendanceRewardType.Weekly));

            // What today's slot of the weekly sheet sends.
            var info = attendance.FindRewardInfo(AttendanceRewardType.Weekly);
            Assert.Equal(0, info.CurrentIndex);
            int gold = Money(MoneyType.Gold);
            new AttendanceCheckMessage.RequestReward { IsWeekly = true, RewardNameKey = info.RewardNameKey, currentIndex = info.CurrentIndex }.Dispatch();
            Wait(() => Shown<AttendanceRewardPopup>() != null);
            Assert.Equal(gold + 100, Money(MoneyType.Gold));
            Assert.False(attendance.IsRewardNotReceived(AttendanceRewardType.Weekly));
            Assert.Equal(0, ServerData.User.AttendanceReward.ReadByKey(AttendanceRewardType.Weekly).index);
        }

        [Fact]
        public void TheFifthDaysAttendanceGivesTheCumulativeReward()
        {
            // Four days came before; the fifth starts with the next run.
            var account = User.Document.Read("account", "");
            account["attendCount"] = 4;
            account["lastAttendDate"] = (int)account["lastAttendDate"] - 1;
            User.Document.Write("account", "", account);
            int gold = Money(MoneyType.Gold);

            Restart();
            Wait(() => Shown<MailRewardPopup>() != null, 90);
            Assert.Equal(gold + 500, Money(MoneyType.Gold));
            Assert.Equal(5, (int)User.Document.Read("account", "")["attendCount"]);
        }
    }
}
