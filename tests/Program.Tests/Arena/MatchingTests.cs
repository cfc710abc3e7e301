using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Battle;
using ZenviRen.UI.Modal;

namespace Program.Tests.Arena
{
    /// <summary>
    /// Random PVP from the battle menu puts the user in the server's line with the deck
    /// picked; going back leaves the line, and back from the battle menu is the main menu; another
    /// player in line makes a match, which locks the way back and is confirmed. The room deals the
    /// duel from both decks and plays the other player, who isn't connected, to the duel's result;
    /// a win by the rival's concession plays its reward.
    /// </summary>
    public class MatchingTests : ArenaTestBase
    {
        static int Gold(ServerUser user)
        {
            return (int)user.Document.Read("money", "Gold")["free"];
        }

        /// <summary>
        /// The result screen's backgrounds as its prefab lists them: the first, the empty one,
        /// shown behind a duel with no stage.
        /// </summary>
        static void LayOutDuelResultBackground()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "DuelResultScene")
                    return;
                var ui = GameObject.Find("Root/Canvas/ResultUI").GetComponent<ZenviRen.UI.DeulResult.DuelResultUI>();
                var backgrounds = (ZenviRen.DuelScene.BattlefieldBackground)typeof(ZenviRen.UI.DeulResult.DuelResultUI)
                    .GetField("battlefieldBackground", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ui);
                backgrounds.Data.Add(new ZenviRen.DuelScene.BattlefieldBackground.TextureData { name = "Empty" });
            };
        }

        [Fact]
        public void RandomPVPFindsAMatchAndTheRoomPlaysItToTheResult()
        {
            LayOutBattleScene();
            LayOutDuelResultBackground();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            var deckPopups = Listen<ModalModule.OpenDeckSelectPopup>();

            void EnterMatching()
            {
                deckPopups.Clear();
                Part<BattleContentsSelect>("BattleContentsSelect");
                GameObject.Find("BattleContentsSelect/RandomPVP/StartButton").GetComponent<Button>().onClick.Invoke();
                // The deck popup's select button.
                SwitchAndWait(() => Assert.Single(deckPopups).OnClickSelect(), MVStateModule.State.Matching);
                Wait(() => PVPQueues.IsInQueue(Server, User, "InstantPVP"));
            }

            EnterMatching();
            Part<MatchingSceneMain>("MatchingSceneMain");
            SwitchAndWait(() => GameObject.Find("MatchingSceneMain/Button_Back").GetComponent<Button>().onClick.Invoke(), MVStateModule.State.Battle);
            Assert.False(PVPQueues.IsInQueue(Server, User, "InstantPVP"));
            // The top bar's back from the battle menu: the main menu.
            SwitchAndWait(() => new UIHistoryModule.PopHistory().Dispatch(), MVStateModule.State.MainMenu);

            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            EnterMatching();
            var locks = Listen<QueueModuleBase.LockBackButton>();
            var rival = CreateOtherUser();
            Server.Call(rival, "InstantPVP", "Wait", new JObject { ["deckIndex"] = 0 });
            Wait(() => locks.Count == 1);

            // Matched: going back is refused and the match stays.
            var states = Listen<MVStateModule.StateSwitchComplete>();
            Part<MatchingSceneMain>("MatchingSceneMain");
            GameObject.Find("MatchingSceneMain/Button_Back").GetComponent<Button>().onClick.Invoke();
            for (int i = 0; i < 10; ++i)
                EngineHost.Frame();
            Assert.Empty(states);
            Assert.True(PVPQueues.IsInQueue(Server, rival, "InstantPVP"));

            // The rival confirms too: the room's duel, the user's side first.
            LayOutPVPEntrance();
            SwitchAndWait(() => Server.Call(rival, "InstantPVP", "Confirm", new JObject()), MVStateModule.State.Duel);
            var duel = GameSystem.FindModule<DuelModule>().Duel;
            Assert.Equal(DuelType.RandomPVP, duel.DuelType);
            Assert.Equal(PlayerNo.Player1, duel.MyPlayerNo);
            Assert.Equal((string)rival.Document.Read("deck", "0")["leaderName"], duel.GetPlayer(PlayerNo.Player2).Leader.Name);

            // The user only ends turns: the room's AI wins. The room gives each player the mail of
            // its result, which the result screen shows: the user's loss gold.
            var results = Listen<MVStateModule.SwitchToDuelResult>();
            int gold = Gold(User), rivalGold = Gold(rival);
            Assert.Equal(PlayerNo.Player2, PlayDuel().Winner);
            Wait(() => results.Count == 1, 900);
            Assert.False(results[0].IsWin);
            Assert.Equal(20, Assert.Single(Assert.Single(results[0].Rewards)).Count);
            Assert.Equal(gold + 20, Gold(User));
            Assert.Equal(rivalGold + 100, Gold(rival));

            // The next match the rival concedes from its own client: the win is settled in the
            // rival's call, and the user's client gets its win mail at its finish (once).
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch(), MVStateModule.State.Battle);
            EnterMatching();
            Server.Call(rival, "InstantPVP", "Wait", new JObject { ["deckIndex"] = 0 });
            SwitchAndWait(() => Server.Call(rival, "InstantPVP", "Confirm", new JObject()), MVStateModule.State.Duel);
            RunUntil(() => Shown<EndTurnButton>() != null && Shown<EndTurnButton>().Interactable);
            var concede = new DuelActionGiveUpDuel(GameSystem.FindModule<DuelModule>().Duel.MyPlayerNo.GetOppositePlayerNo());
            Server.Call(rival, "PVPRoom", "ExecuteAction", new JObject { ["actionName"] = concede.GetType().Name, ["actionData"] = Newtonsoft.Json.JsonConvert.SerializeObject(concede, EvtaRel.Duel.Duel.SerializerSettings) });
            var played = Listen<PlayRewardModule.ExitPlayReward>();
            Wait(() => results.Count == 2, 900);
            Assert.True(results[1].IsWin);
            Assert.Equal(gold + 120, Gold(User));
            Assert.Equal(gold + 120, ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
            Wait(() => played.Count == 1);
            var slots = GameObject.Find("MainUILayoutCanvas/PlayReward/Product").GetComponentsInChildren<RewardSlot_V2>();
            Assert.Equal(new[] { "Gold +100", "Exp +20" }, slots.Select(x => x.ProductName + " " + x.transform.Find("CountText").GetComponent<Text>().text));
        }
    }
}
