using EvtaRel;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.UI;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 23, attendance: the login of a new day counts it; the fifth day's login gives the
    /// cumulative reward, which the reward popup shows.
    /// </summary>
    public class AttendanceTests : DailyTestBase
    {
        [Fact]
        public void TheFifthDaysAttendanceGivesTheCumulativeReward()
        {
            // Four days came before; the fifth starts with the next run.
            var account = user.Document.Read("account", "");
            account["attendCount"] = 4;
            account["lastAttendDate"] = (int)account["lastAttendDate"] - 1;
            user.Document.Write("account", "", account);
            int gold = Money(MoneyType.Gold);

            Restart();
            Wait(() => Shown<MailRewardPopup>() != null, 90);
            Assert.Equal(gold + 500, Money(MoneyType.Gold));
            Assert.Equal(5, (int)user.Document.Read("account", "")["attendCount"]);
        }
    }
}
