using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Battle;
using ZenviRen.UI.Modal;

namespace Program.Tests.Arena
{
    /// <summary>
    /// Job 14: random PVP from the battle menu puts the user in the server's line with the deck
    /// picked; going back leaves the line; another player in line makes a match, which locks the
    /// way back and is confirmed.
    /// </summary>
    public class MatchingTests : ArenaTestBase
    {
        [Fact]
        public void RandomPVPFindsAMatchAndCancelLeavesTheLine()
        {
            LayOutBattleScene();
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
        }
    }
}
