using System;
using System.Linq;
using System.Reflection;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenviRen.UI;
using ZenviRen.UI.HomeMenu;
using ZenviRen.UI.MainMenu;
using ZenviRen.UI.Modal;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The ranking arena on the main menu: the ranked button shows its season; when a season the
    /// user played has ended, the server mails its reward, which the button's rewards state
    /// receives in the rewards popup.
    /// </summary>
    public class RankingArenaSeasonTests : ArenaTestBase
    {
        /// <summary>
        /// The main menu, come back to, shows its bottom menu buttons' red dots.
        /// </summary>
        protected override void LayOut()
        {
            LayOutBottomMenu();
        }

        [Fact]
        public void AnEndedSeasonsRewardIsReceivedFromTheMainMenusRankedButton()
        {
            // Last week's season: the user was second, at Silver.
            var ended = "rankingArena:" + (PVPSeasons.SeasonNumber(ServerClock.Now) - 1);
            WriteSeasonRecord(CreateOtherUser(), ended, "Arena_Gold", 320, 12);
            WriteSeasonRecord(User, ended, "Arena_Silver", 150, 6);

            // Back on the main menu, the ranked button waits with the season's reward.
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(), MVStateModule.State.MainMenu);
            CloseAttendancePopup();
            var map = GameObject.Find("HomeMenuMap").GetComponent<HomeMenuMap>();
            Wait(() => !map.Button_RankedPvp.interactable);

            // Its receive button opens the popup with the Silver tier's rewards (ArenaSeason_Silver)
            // and the rank; the button is back to its season.
            Click(map, "Content/Button_RankedPVP/Button/ProgressState/ReceiveRewardsButton");
            Wait(() => Shown<RankingArenaRewardsPopup>() != null);
            var popup = Shown<RankingArenaRewardsPopup>();
            Assert.Equal(new[] { "Gold +500", "Gem +10" }, popup.GetComponentsInChildren<RewardSlot_V2>().Select(s => s.ProductName + " " + s.transform.Find("CountText").GetComponent<Text>().text));
            Assert.Equal("2", popup.transform.Find("Frame/InfoGroup/Text_Rank").GetComponent<Text>().text);
            Assert.True(map.Button_RankedPvp.interactable);
        }
    }
}
