using Melvezo;
using Xunit;
using ZenviRen;

namespace Program.Tests.Debug
{
    /// <summary>
    /// Job 30: the test menu's money buttons, with the debug features on (FeatureMatrix=Dev),
    /// change the user's money through TestingModule and the server's test calls; the user's
    /// gold follows what the server keeps.
    /// </summary>
    public class TestingModuleTests
    {
        [Fact]
        public void GoldGivenAndTakenByTheTestCallsFollowsTheServer()
        {
            using (var host = new Modes.ModesTestHost())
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
    }
}
