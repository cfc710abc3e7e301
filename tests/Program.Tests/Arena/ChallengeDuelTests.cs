using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using ZenviRen;
using ZenviRen.Protocol;
using ZenviRen.UI.ArenaPreparation;
using ZenviRen.UI.Battle;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The arena screen's start has the server pick an opponent and deal the duel in a
    /// room, which opens as a challenge duel against that player's deck; the AI plays it through
    /// the room to the end, and the room's result counts in the season's record that the result
    /// screen shows.
    /// </summary>
    public class ChallengeDuelTests : ArenaTestBase
    {
        [Fact]
        public void TheArenaDuelIsDealtByTheServerAndItsResultCountsInTheSeasonRecord()
        {
            var myInfos = Listen<ChallengeUIController.InitMyInfo>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            SwitchAndWait(() => new BattleMessage.GoArena().Dispatch(), MVStateModule.State.ArenaPreparation);
            Wait(() => myInfos.Count == 1);
            // The opponent: the player of the season whose score is nearest the user's 0.
            var seasonKey = GameSystem.FindModule<ChallengeModule>().LastSeason.seasonKey;
            var opponent = CreateOtherUser();
            opponent.Document.Write("challengeRecord", seasonKey, new JObject
            {
                ["seasonKey"] = seasonKey, ["tier"] = "AdvancedArena_Bronze", ["tierScore"] = 0, ["win"] = 0, ["lose"] = 1, ["concede"] = 0,
            });
            try
            {
                // The challenge duel opens with the slots' entrance effect, whose prefab's director
                // holds a timeline.
                Resources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/Fx_Duel_Slot").GetComponent<PlayableDirector>().playableAsset =
                    ScriptableObject.CreateInstance<TimelineAsset>();
                SwitchAndWait(() => Click(Shown<ChallengeUIController>(), "StartBattleButton"), MVStateModule.State.Duel);

                var duelModule = GameSystem.FindModule<DuelModule>();
                Assert.Equal("ArenaDuelModule", duelModule.GetType().Name);
                var duel = duelModule.Duel;
                Assert.Equal(DuelType.Challenge, duel.DuelType);
                Assert.Equal(GameSystem.FindModule<DeckModule>().CurrentDeckInfo.LeaderCard, duel.GetPlayer(PlayerNo.Player1).Leader.Name);
                Assert.Equal(4, duel.GetPlayer(PlayerNo.Player1).GetHand().CardIdList.Count);
                // The AI plays the opponent's first deck.
                var scene = (ZenviRen.DuelScene.ChallengeDuelSceneParameter)GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>().DuelSceneParameter;
                Assert.Equal(NameOf(opponent), scene.OpponentName);
                var opponentDeck = opponent.Document.Read("deck", "0");
                Assert.Equal((string)opponentDeck["leaderName"], duel.GetPlayer(PlayerNo.Player2).Leader.Name);
                Assert.Equal(opponentDeck["cardNames"].Select(name => (string)name).OrderBy(x => x),
                    duel.GetPlayer(PlayerNo.Player2).GetDeck().GetCards().Select(card => card.Name).OrderBy(x => x));
                Assert.Equal(AIMode.Arena, duel.GetAIPlayer(PlayerNo.Player2).AIMode);

                // The user only ends turns; each action of either side is run by the room. The
                // AI wins: the result screen shows the season's record with the loss.
                var results = Listen<MVStateModule.SwitchToDuelResult>();
                Assert.Equal(PlayerNo.Player2, PlayDuel().Winner);
                Wait(() => results.Count == 1, 900);
                Assert.False(results[0].IsWin);
                var challenge = results[0].ChallengeResultData;
                Assert.Equal(0, challenge.Win);
                Assert.Equal(1, challenge.Lose);
                Assert.Equal(0, challenge.Score);
                Assert.Equal("AdvancedArena_Bronze", challenge.Tier);
                Assert.Equal(1, (int)User.Document.Read("challengeRecord", seasonKey)["lose"]);
                // The room has ended the duel: a second report, a win, is refused.
                bool refused = false;
                duelModule.Finish(PVPResult.Win, () => { }, () => refused = true);
                Wait(() => refused);
                Assert.Equal(0, (int)User.Document.Read("challengeRecord", seasonKey)["win"]);
            }
            finally
            {
                // The season's ranking is the shared server's: both leave it.
                User.Document.Remove("challengeRecord", seasonKey);
                opponent.Document.Remove("challengeRecord", seasonKey);
            }
        }
    }
}
