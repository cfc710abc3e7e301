using System;
using System.Linq;
using System.Reflection;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.DailyMission;
using ZenviRen.Data;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;
using ZenviRen.UI.MainMenu;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Level-up: a reward of exp that ends the user's level raises it; once the reward
    /// popup is closed the level-up popup shows the new level.
    /// </summary>
    public class LevelUpTests : DailyTestBase
    {
        /// <summary>
        /// A content that a level opens marks its bottom menu button with a red dot.
        /// </summary>
        protected override void LayOut()
        {
            LayOutBottomMenu();
        }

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

        /// <summary>
        /// The levels that the test menu's exp reaches give what the unlock table opens at them
        /// (hard special missions at 10, very hard at 20): the level-up popup lists it, the mode
        /// is open and the special missions' red dot is on.
        /// </summary>
        [Fact]
        public void TheLevelsReachedOpenTheirContents()
        {
            bool Open(string progress)
            {
                var query = new UnlockMessage.IsAvailableProgressQuery(progress, false);
                return query.Query() && query.IsAvailable;
            }
            Assert.False(Open("SpecialMissionHard"));

            // To level 15, as the menu's "Set Level" asks it.
            var table = LevelTableData.GetLevelTableData().levelTable;
            var level = GameSystem.FindModule<UserLevelDataModule>();
            GameSystem.FindModule<TestingModule>().AddUserExp(Enumerable.Range(1, 14).Sum(l => table[l].requiredExp));
            Wait(() => level.Level != 1);
            Assert.Equal(15, level.Level);

            new LevelUpPopupMessage().Dispatch();
            Wait(() => Shown<UserLevelUpPopup>() != null);
            var list = Shown<UserLevelUpPopup>().GetComponentsInChildren<MonoBehaviour>().Single(c => c.GetType().Name == "UnlockContentsController");
            var listed = list.GetComponentsInChildren<Text>();
            Assert.Equal(new[] { "Special missions: Hard is open!" }, listed.Select(text => text.text));
            Assert.True(Open("SpecialMissionHard"));
            Assert.False(Open("SpecialMissionVeryHard"));
            Assert.True(GameSystem.FindModule<ReddotIndicatorModule>().GetContentStatus(IndicatorData.SpecialMission));
        }
    }
}
