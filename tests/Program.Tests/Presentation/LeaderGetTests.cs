using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.Presentation;

namespace Program.Tests.Presentation
{
    /// <summary>
    /// A leader got: the leader-get presentation plays its opening and closing scenes;
    /// choosing the new leader there saves the current deck with that leader and the same cards,
    /// and the presentation ends, running the caller's OnComplete.
    /// </summary>
    public class LeaderGetTests
    {
        const string NewLeader = "BlackPantherTChalla";

        [Fact]
        public void TheGotLeaderIsChosenForTheCurrentDeck()
        {
            using (var host = new TestHost())
            {
                // The main menu scene's camera, which the presentation turns off while it plays.
                var mainCamera = new GameObject("Main Camera", typeof(Camera));
                mainCamera.tag = "MainCamera";
                host.User.Document.Write("leader", NewLeader, new JObject { ["leaderName"] = NewLeader });
                var deckModule = GameSystem.FindModule<DeckModule>();
                var cards = deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName).ToList();
                Assert.NotEqual(NewLeader, deckModule.CurrentDeckInfo.LeaderCard);

                bool completed = false;
                new ShowLeaderGet { LeaderName = NewLeader, OnComplete = () => completed = true }.Dispatch();

                LeaderGetEndPresentation end = null;
                host.Wait(() => (end = Resources.FindObjectsOfTypeAll<LeaderGetEndPresentation>().FirstOrDefault()) != null && end.IsPlaying, 120);

                end.gameObject.FindChildByName<Button>("LeaderSelectButton").onClick.Invoke();
                host.Wait(() => deckModule.CurrentDeckInfo.LeaderCard == NewLeader, 60);
                Assert.Equal(cards, deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));
                Assert.True(completed);
                Assert.False(end.IsPlaying);
                Assert.True(mainCamera.activeSelf);
            }
        }
    }
}
