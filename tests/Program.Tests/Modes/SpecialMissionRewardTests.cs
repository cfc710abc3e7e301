/*
 * Checks a special-mission chapter's star collection reward, from the popup through to the payout.
 * A CollectionModule is registered by hand, and handlers capture the two initialize messages the
 * reward popup sends. Showing the popup for the first normal chapter reports two collection cards
 * and 0 of 15 stars. The test then writes three stars for five missions, sets the story progress
 * on the server and requests the star reward. It waits for the refreshed star message, then checks
 * that gold rose by 300 and the reward is recorded as taken.
 */
using System.Linq;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.UI.SpecialMission;

namespace Program.Tests.Modes
{
    /// <summary>
    /// A chapter's collection rewards. The reward popup shows the chapter's card and star
    /// collections; the star reward is taken once every sub-mission of the chapter is cleared.
    /// </summary>
    public class SpecialMissionRewardTests
    {
        [Fact]
        public void TheChapterStarRewardIsTakenOnceEveryStarIsWon()
        {
            using (var host = new TestHost())
            {
                // The module the SpecialMission state registers for the chapters' collections.
                var collections = new CollectionModule();
                GameSystem.RegisterModule(collections);

                SubMissionRewardUI.Initialize stars = null;
                CardRewardUI.Initailize cards = null;
                GameSystem.Dispatcher.RegisterHandler<SubMissionRewardUI.Initialize>(m => stars = m);
                GameSystem.Dispatcher.RegisterHandler<CardRewardUI.Initailize>(m => cards = m);
                // Values.First() takes whichever chapter the table lists first; the card names and
                // star counts below assume it is that chapter.
                var chapter = DB.SpecialMissionDataManager.GetChapterDataTable(StageDifficulty.Normal).Values.First();
                new SpecialMissionRewardPopup.Show { ChapterData = chapter }.Dispatch();
                Assert.Equal(new[] { "StarLordPeterQuill", "WaspJanetVanDyne" }, cards.CollectionCardNameList.OrderBy(x => x));
                Assert.Equal(0, stars.ClearCount);
                Assert.Equal(15, stars.TotalCount);
                // Before any star is won, there is no unclaimed star reward.
                Assert.False(collections.HasNotReceivedStarReward(chapter.Index));

                // Five missions with three stars each make 15, matching the chapter's TotalCount
                // checked above.
                foreach (var mission in new[] { "200001", "200002", "200003", "200011", "200021" })
                    host.User.Document.Write("storyHistory", mission, new JObject { ["star1"] = true, ["star2"] = true, ["star3"] = true });
                Assert.Null(host.Call((done, fail) => host.Rpc.Testing.SetStoryProgressAsync("special", "200003", r => done(), e => fail(e.msg))));
                Assert.True(collections.HasNotReceivedSpecialMissionReward(StageDifficulty.Normal));

                // A missing gold row reads as 0 through the null-conditional access and the ??
                // fallback.
                int Gold() => host.ServerData.User.Money.ReadByKey(MoneyType.Gold)?.free ?? 0;
                var gold = Gold();
                // Cleared so that the Wait below ends only on the message sent after the reward
                // request, not on the one the popup sent earlier.
                stars = null;
                new SpecialMissionCollectionGauge.RequestReward { CollectionType = CollectionType.SpecialStar, Key = "SpecialMission1Star", ChapterIndex = chapter.Index }.Dispatch();
                host.Wait(() => stars != null);
                Assert.Equal(gold + 300, Gold());
                // A lastReward of 15 records that the reward for all 15 stars has been claimed.
                Assert.Equal(15, stars.CollectionRow.lastReward);
                Assert.False(collections.HasNotReceivedStarReward(chapter.Index));
            }
        }
    }
}
