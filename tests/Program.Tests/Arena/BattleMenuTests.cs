using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using SilvervineServerEngine.InProcess;
using Xunit;
using ZenviRen.UI.Battle;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The battle menu shows the arena's and ranked play's seasons as the server runs
    /// them, orders its modes, and leads to ranked play.
    /// </summary>
    public class BattleMenuTests : ArenaTestBase
    {
        static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void TheBattleMenuShowsTheSeasonsAndLeadsToRankedPlay()
        {
            LayOutBattleScene();
            var orders = Listen<BattleContentsSelect.Initialize>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            // The menu's banners, as the battle scene holds them.
            Part<BattleContentsSelect>("BattleContentsSelect");
            var ranked = Part<RankPVPButton>("BattleContentsSelect/RankPVP");
            Assert.Equal(RankPVPButton.RankPVPState.None, ranked.State);

            Wait(() => orders.Count == 1 && ranked.State != RankPVPButton.RankPVPState.None);
            // Both seasons run now: the banners show their seasons in progress.
            Assert.Equal(RankPVPButton.RankPVPState.Unlock, ranked.State);
            Assert.Equal("Season " + PVPSeasons.SeasonNumber(ServerClock.Now) + " in progress", Text("BattleContentsSelect/RankPVP/SeasonInfo_Progress/StatusText"));
            Assert.StartsWith("ENDS ON", Text("BattleContentsSelect/AdvancedArena/SeasonInfo_Progress/DateText"));
            Assert.False(GameObject.Find("BattleContentsSelect/AdvancedArena").transform.Find("SeasonInfo_Preparing").gameObject.activeSelf);

            SwitchAndWait(() => GameObject.Find("BattleContentsSelect/RankPVP/ButtonGroup/StartButton").GetComponent<Button>().onClick.Invoke(), MVStateModule.State.RankStandby);
        }
    }
}
