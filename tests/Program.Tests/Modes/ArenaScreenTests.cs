/*
 * Follows the path from the battle menu into the arena preparation screen and checks what that
 * screen is given. The season info is read and awaited first, because the arena button is expected
 * to open the screen only while a season runs. Handlers record each completed state switch and
 * capture the player-info and deck messages. After switching to Battle and dispatching GoArena,
 * the test checks a new player's tier and rank and that the deck's leader matches the current
 * deck.
 */
using System.Collections.Generic;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.UI.ArenaPreparation;
using ZenviRen.UI.Battle;

namespace Program.Tests.Modes
{
    /// <summary>
    /// From the battle menu the arena button enters the arena screen while its
    /// season runs; the screen gets the player's record and deck, and its first tab the top
    /// rankers.
    /// </summary>
    public class ArenaScreenTests
    {
        [Fact]
        public void TheArenaButtonOpensTheArenaScreen()
        {
            using (var host = new TestHost())
            {
                var arena = GameSystem.FindModule<ChallengeModule>();
                bool read = false;
                // The callback only sets a flag, and Wait polls that flag, so the season is known
                // before any state switch is made.
                arena.ReadSeasonInfo((season, schedule) => read = true);
                host.Wait(() => read);

                var states = new List<MVStateModule.State>();
                // Every handler is registered before a switch is dispatched, so no completion or
                // initialization message can be missed.
                GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => states.Add(m.State));
                ChallengeUIController.InitMyInfo myInfo = null;
                ChallengeUIController.InitializeDeck deck = null;
                GameSystem.Dispatcher.RegisterHandler<ChallengeUIController.InitMyInfo>(m => myInfo = m);
                GameSystem.Dispatcher.RegisterHandler<ChallengeUIController.InitializeDeck>(m => deck = m);

                new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
                host.Wait(() => states.Contains(MVStateModule.State.Battle), 120);
                new BattleMessage.GoArena().Dispatch();
                host.Wait(() => states.Contains(MVStateModule.State.ArenaPreparation), 120);
                host.Wait(() => myInfo != null);

                // A player with no record is expected at the bronze tier with rank 0.
                Assert.Equal("AdvancedArena_Bronze", myInfo.Tier);
                Assert.Equal(0, myInfo.Rank);
                Assert.NotNull(deck);
                Assert.Equal(GameSystem.FindModule<DeckModule>().CurrentDeckInfo.LeaderCard, deck.DeckInfo.LeaderCard);
            }
        }
    }
}
