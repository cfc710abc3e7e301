using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen;
using ZenviRen.DailyMission;
using EvtaRel;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace Program.Tests.Daily
{
    /// <summary>
    /// At the main menu the user opens the daily missions and takes the reward of one
    /// whose goal is reached; the server gives it as a mail that the reward popup shows.
    /// </summary>
    public class DailyMissionTests : DailyTestBase
    {
        DailyMissionRow Row(string name)
        {
            return ServerData.User.DailyMission.ReadByKey(name);
        }

        [Fact]
        public void AReachedMissionsRewardIsTakenFromTheMissionMenu()
        {
            // The login's attendance counts for today's attendance mission.
            Wait(() => Row("DailyAttendance") != null && Row("DailyAttendance").progress == 1);

            // The mission's reward button.
            int gold = Money(MoneyType.Gold);
            new OpenMissionRewards { Name = "DailyAttendance" }.Dispatch();
            Wait(() => Money(MoneyType.Gold) == gold + 100);
            Assert.NotNull(Row("DailyAttendance").rewardedTime);
            Wait(() => Shown<MailRewardPopup>() != null);
        }

        [Fact]
        public void TheRewardPopupClosesWhenTappedOutside()
        {
            Wait(() => Row("DailyAttendance") != null && Row("DailyAttendance").progress == 1);
            new OpenMissionRewards { Name = "DailyAttendance" }.Dispatch();
            Wait(() => Shown<MailRewardPopup>() != null);

            Shown<MailRewardPopup>().transform.Find("Background").GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(null);
            Wait(() => Shown<MailRewardPopup>() == null);
        }

        [Fact]
        public void ARewardIsTakenOnceAndTakingTwoReachesTheCompletionMission()
        {
            Wait(() => Row("DailyAttendance") != null && Row("DailyAttendance").progress == 1);
            int gold = Money(MoneyType.Gold);
            new OpenMissionRewards { Name = "DailyAttendance" }.Dispatch();
            Wait(() => Row("DailyAttendance").rewardedTime != null);
            Assert.Equal(1, Row("DailyMissionComplete").progress);

            // Taken already, and not reached: refused, nothing given.
            new OpenMissionRewards { Name = "DailyAttendance" }.Dispatch();
            new OpenMissionRewards { Name = "DailyWinStage" }.Dispatch();
            for (int i = 0; i < 10; ++i)
                UnityEngine.EngineHost.Frame();
            Assert.Equal(gold + 100, Money(MoneyType.Gold));
            Assert.Null(Row("DailyWinStage").rewardedTime);
            Assert.Equal(1, Row("DailyMissionComplete").progress);

            // A stage won today: its reward is the second one taken.
            User.Document.Write("dailyMission", "DailyWinStage", new JObject { ["missionName"] = "DailyWinStage", ["progress"] = 1, ["rewardedTime"] = null });
            new OpenMissionRewards { Name = "DailyWinStage" }.Dispatch();
            Wait(() => Row("DailyWinStage").rewardedTime != null);
            Assert.Equal(2, Row("DailyMissionComplete").progress);

            int gem = Money(MoneyType.Gem);
            new OpenMissionRewards { Name = "DailyMissionComplete" }.Dispatch();
            Wait(() => Money(MoneyType.Gem) == gem + 10);
        }
    }
}
