using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.DailyMission;
using ZenviRen.UI;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 23, level-up: a reward of exp that ends the user's level raises it; once the reward
    /// popup is closed the level-up popup shows the new level.
    /// </summary>
    public class LevelUpTests : DailyTestBase
    {
        [Fact]
        public void AnExpRewardThatEndsTheLevelShowsTheLevelUpPopup()
        {
            // A stage won today.
            User.Document.Write("dailyMission", "DailyWinStage", new JObject { ["missionName"] = "DailyWinStage", ["progress"] = 1, ["rewardedTime"] = null });
            var level = GameSystem.FindModule<UserLevelDataModule>();
            Assert.Equal(1, level.Level);

            new OpenMissionRewards { Name = "DailyWinStage" }.Dispatch();
            Wait(() => Shown<MailRewardPopup>() != null);
            Assert.Equal(2, level.Level);
            Assert.Equal(0, level.Exp);
            Assert.Null(Shown<UserLevelUpPopup>());

            Click(Shown<MailRewardPopup>(), "Button_Confirm");
            Wait(() => Shown<UserLevelUpPopup>() != null);
            Assert.Equal("2", Shown<UserLevelUpPopup>().transform.Find("TopMessageGroup/LevelGroup/NumberText").GetComponent<Text>().text);
        }

        /// <summary>
        /// The test menu's exp past the last level (30): the level stops there and the rest counts
        /// as the activity points the top level shows; the level-up popup shows the last level.
        /// </summary>
        [Fact]
        public void ExpPastTheLastLevelCountsAsActivityPoints()
        {
            var level = GameSystem.FindModule<UserLevelDataModule>();
            GameSystem.FindModule<TestingModule>().AddUserExp(100000);
            Wait(() => level.Level != 1);

            // Levels 1 to 29 take 23200 exp.
            Assert.Equal(30, level.Level);
            Assert.Equal(0, level.Exp);
            Assert.Equal(100000 - 23200, level.ActivityPoint);

            new LevelUpPopupMessage().Dispatch();
            Wait(() => Shown<UserLevelUpPopup>() != null);
            Assert.Equal("30", Shown<UserLevelUpPopup>().transform.Find("TopMessageGroup/LevelGroup/NumberText").GetComponent<Text>().text);
        }
    }
}
