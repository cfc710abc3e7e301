/*
 * Loads only the tables that come before the asset bundles and checks that they refer to one
 * another. Each designed deck has twelve cards found in the card table and a leader present in
 * both the leader table and the card table. Every card effect has targetting filters and
 * parameters for each card level. The AI practice data is filled in, and unknown names look up as
 * null.
 */
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using Xunit;
using ZenviRen.Data;

namespace Program.Tests.Data
{
    public class TableTests
    {
        [Fact]
        public void DesignedDecksResolveToRowsOfEveryTable()
        {
            DB.PreAssetBundleInit();

            foreach (var name in new[] { "StarterDeck", InitialDeckDataRepository.SampleDeckName1, InitialDeckDataRepository.SampleDeckName2, "Sandbag(Test)" })
            {
                var deck = (DeckInfo)DB.InitialDeckDataRepository.Get(name);
                Assert.Equal(12, deck.Cards.Count);
                Assert.All(deck.Cards, card => Assert.NotNull(DB.CardDataRepository.GetCardData(card.CardName)));

                // The leader must resolve in the leader table and also be typed as a leader card
                // in the card table.
                Assert.NotNull(DB.LeaderDataRepository.Find(deck.LeaderCard));
                Assert.Equal(CardType.LeaderCard, DB.CardDataRepository.GetCardData(deck.LeaderCard).cardType);
            }

            // Each effect loads its targetting steps and the parameters of every card level.
            foreach (var pair in DB.TriggerDataRepository.Triggers)
            {
                // The trigger table is keyed by card name, so that name is looked up in the card
                // table for its level range.
                var cardData = DB.CardDataRepository.GetCardData(pair.Key);
                Assert.All(pair.Value, trigger =>
                {
                    Assert.NotEmpty(trigger.TargettingData.TargettingInfos.SelectMany(info => info.Filters));
                    // Levels run from 1 to maxCardLevel: with a maxCardLevel of 3, keys 1, 2 and 3
                    // must all be present.
                    Assert.All(Enumerable.Range(1, cardData.maxCardLevel), level => Assert.True(trigger.Parameters.ContainsKey(level)));
                });
            }

            Assert.NotEmpty(DB.AIDataRepository.GetAIScore(AIMode.AIPractice).Weights);
            Assert.NotEmpty(DB.AIDataRepository.GetAIBrainTasks(AIMode.AIPractice));

            Assert.Null(DB.CardDataRepository.GetCardData("NoSuchCard"));
            Assert.Null(DB.LeaderDataRepository.Find("NoSuchLeader"));
        }
    }
}
