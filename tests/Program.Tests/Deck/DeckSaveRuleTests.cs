using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using Xunit;
using ZenviRen;

namespace Program.Tests.Deck
{
    /// <summary>
    /// Saving a deck: the server keeps only a deck the game's rules allow — at most 12
    /// slots, each card once, every card and the leader the user's own — and a refused save leaves
    /// the saved deck as it was. An unfinished deck is kept, its empty slots as empty names.
    /// </summary>
    public class DeckSaveRuleTests
    {
        static string Save(TestHost host, string leaderName, IEnumerable<string> cardNames)
        {
            return host.Call((done, fail) => host.Rpc.Deck.ModifyDeckAsync(0,
                EnumImpl<LeaderName>.FromRawValue(leaderName),
                cardNames.Select(EnumImpl<CardName>.FromRawValue).ToList(),
                ret => done(), error => fail(error.msg)));
        }

        [Fact]
        public void ADeckOutsideTheRulesIsRefusedAndTheSavedDeckStays()
        {
            using (var host = new TestHost())
            {
                var deckModule = GameSystem.FindModule<DeckModule>();
                var leader = deckModule.CurrentDeckInfo.LeaderCard;
                var saved = deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName).ToList();
                Assert.Equal(12, saved.Count);

                // The other leader's card and the other leader are not the new user's.
                Assert.Equal("NOT_OWNED_CARD", Save(host, leader, saved.Take(11).Append("BlackPantherTChalla")));
                Assert.Equal("NOT_OWNED_LEADER", Save(host, "BlackPantherTChalla", saved));
                Assert.Equal("INVALID_DECK", Save(host, leader, saved.Take(11).Append(saved[0])));
                Assert.Equal("INVALID_DECK", Save(host, leader, saved.Append(string.Empty)));
                Assert.Equal(saved, deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));

                Assert.Null(Save(host, leader, saved.Take(11).Append(string.Empty)));
                Assert.Equal(saved.Take(11).Append(string.Empty), deckModule.CurrentDeckInfo.Cards.Select(card => card.CardName));
            }
        }
    }
}
