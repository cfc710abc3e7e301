using System.Linq;
using Melvezo;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI.Modal;

namespace Program.Tests.Debug
{
    /// <summary>
    /// The test menu's money buttons, with the debug features on (FeatureMatrix=Dev),
    /// change the user's money through TestingModule and the server's test calls; the user's
    /// gold follows what the server keeps. The level is set as the menu sets it: the exp of the
    /// levels between, by the client's level table, or the level itself when lower.
    /// </summary>
    public class TestingModuleTests
    {
        [Fact]
        public void GoldGivenAndTakenByTheTestCallsFollowsTheServer()
        {
            using (var host = new TestHost())
            {
                GameSystem.Config.Load("FeatureMatrix=Dev");
                Assert.Equal(FeatureOption.Enable, FeatureMatrix.Get("TestingModule"));
                var testing = GameSystem.FindModule<TestingModule>();
                var gold = testing.Gold;

                testing.AddMoney("Gold", 10000);
                host.Wait(() => testing.Gold == gold + 10000);
                Assert.Equal(gold + 10000, (int)host.User.Document.Read("money", "Gold")["free"]);

                // More than the user holds is refused: nothing is taken.
                testing.ConsumeMoney("Gold", gold + 10001);
                testing.ConsumeMoney("Gold", 300);
                host.Wait(() => testing.Gold == gold + 9700);
                Assert.Equal(gold + 9700, (int)host.User.Document.Read("money", "Gold")["free"]);
            }
        }

        [Fact]
        public void TheLevelFollowsTheClientsLevelTable()
        {
            using (var host = new TestHost())
            {
                var testing = GameSystem.FindModule<TestingModule>();
                var table = LevelTableData.GetLevelTableData().levelTable;
                Assert.Equal(1, host.ServerData.User.LevelAndExp.TryRead().level);

                // From level 1 with no exp to level 4, as the menu's "Set Level" asks it.
                testing.AddUserExp(Enumerable.Range(1, 3).Sum(level => table[level].requiredExp));
                host.Wait(() => host.ServerData.User.LevelAndExp.TryRead().level != 1);
                Assert.Equal(4, host.ServerData.User.LevelAndExp.TryRead().level);
                Assert.Equal(0, host.ServerData.User.LevelAndExp.TryRead().exp);

                testing.SetUserLevel(2);
                host.Wait(() => host.ServerData.User.LevelAndExp.TryRead().level == 2);
            }
        }

        static void ClickTestMenu(string caption)
        {
            TestHost.Shown<TestMenuPopup>().GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == caption).onClick.Invoke();
        }

        [Fact]
        public void AtTheLastTierTheArenaWinButtonCountsAnArenaWinAndTheLoseButtonNothing()
        {
            using (var host = new TestHost())
            {
                GameSystem.Config.Load("FeatureMatrix=Dev");
                GameSystem.FindModule<TestingModule>().SetRankingPVPTier(DB.PVPTierDataRepository.Last().Name, 0);
                host.Wait(() => GameSystem.FindModule<RankingArenaModule>().IsLastTier());
                // The menu's button as its prefab holds it: the caption, then the submenu mark.
                var button = Resources.Load<GameObject>("Prefabs/UI/TestMenuItemButton").transform;
                button.Find("Text").GetComponent<Text>();
                button.Find("PopupIcon").GetComponent<Text>();
                new ModalModule.OpenTestMenu().Dispatch();
                host.Wait(() => TestHost.Shown<TestMenuPopup>() != null);
                ClickTestMenu("Arena");

                ClickTestMenu("Arena PVP Win +1");
                host.Wait(() => (int)PVPSeasons.RunningRecord(host.User, "rankingArena")["win"] == 1);

                // The loss sends nothing: the next win is the arena's second, and ranked PVP has no loss.
                ClickTestMenu("Arena PVP Lose +1");
                ClickTestMenu("Arena PVP Win +1");
                host.Wait(() => (int)PVPSeasons.RunningRecord(host.User, "rankingArena")["win"] >= 2);
                Assert.Equal(2, (int)PVPSeasons.RunningRecord(host.User, "rankingArena")["win"]);
                Assert.Equal(0, (int)host.User.Document.Read("seasonRecord", PVPSeasons.RankingPVP)["lose"]);
            }
        }
    }
}
