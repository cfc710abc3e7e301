using Xunit;
using ZenviRen.Data;

namespace Program.Tests.Data
{
    public class ModeGuideTests
    {
        [Fact]
        public void LobbyGuideIsTheLastOneTheLevelReaches()
        {
            DB.PreAssetBundleInit();
            DB.PostAssetBundleInit();

            // Below every guide's level there is none.
            Assert.Null(DB.ModeGuideDataRepository.GetData(0));

            var first = DB.ModeGuideDataRepository.GetData(1);
            Assert.Equal("Campaign", first.Target);
            Assert.Equal(100003, int.Parse(first.Progress));
            Assert.Equal("0", first.BubbleType);
            Assert.False(string.IsNullOrEmpty(DB.LocalizationDataRepository.TranslateText(first.GuideKey)));

            // A level past the later guide's picks the later one, in Index order.
            Assert.Equal("SpecialMission", DB.ModeGuideDataRepository.GetData(30).Target);
            Assert.Equal(new[] { "Campaign", "SpecialMission" },
                DB.ModeGuideDataRepository.GetDatas().ConvertAll(x => x.Target).ToArray());
        }
    }
}
