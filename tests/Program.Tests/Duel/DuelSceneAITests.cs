using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using Melvezo;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;

namespace Program.Tests.Duel
{
    /// <summary>
    /// Duels as the program plays them: from the main menu, DuelFactory or a SwitchToDuel takes the
    /// program into the Duel state, whose modules (MVStateModule.Duel.cs) make the duel, start it,
    /// show it and play its AI sides.
    /// </summary>
    public class DuelSceneAITests
    {
        private const int MaxFrames = 100000;

        /// <summary>
        /// Runs frames until done; returns the duel of the Duel state's last frame.
        /// </summary>
        private static EvtaRel.Duel.Duel RunDuel(Func<bool> done, Action<EvtaRel.Duel.Duel> eachFrame = null)
        {
            EvtaRel.Duel.Duel duel = null;
            for (int i = 0; i < MaxFrames && !done(); ++i)
            {
                UnityEngine.EngineHost.Frame();
                var duelModule = GameSystem.FindModule<DuelModule>();
                if (duelModule != null && duelModule.Duel != null)
                {
                    duel = duelModule.Duel;
                    eachFrame?.Invoke(duel);
                }
            }

            Assert.True(done());
            return duel;
        }

        /// <summary>Runs the duel until the duel scene reports its end.</summary>
        private static EvtaRel.Duel.Duel RunToDuelEnd(out DuelSceneEndModule.DuelEndMessage end, Action<EvtaRel.Duel.Duel> eachFrame = null)
        {
            DuelSceneEndModule.DuelEndMessage received = null;
            GameSystem.Dispatcher.RegisterHandler<DuelSceneEndModule.DuelEndMessage>(m => received = m);
            var duel = RunDuel(() => received != null, eachFrame);
            end = received;
            return duel;
        }

        [Fact]
        public void TwoAISidesPlayTheAIPracticeDuelToAWinner()
        {
            using (var host = new TestHost())
            {
                // AutoPVE: the AI plays the user's side too.
                GameSystem.Config.SetBool("AutoPVE", true);
                DuelFactory.CreateDuel(900000);

                DuelSceneEndModule.DuelEndMessage end;
                var duel = RunToDuelEnd(out end);

                Assert.Equal(DuelType.PVE, end.DuelType);
                Assert.True(duel.IsDuelEnd);
                Assert.True(duel.GetPlayer(duel.Winner.GetOppositePlayerNo()).HP <= 0);
                Assert.Equal(duel.Winner == duel.MyPlayerNo, end.IsWin);
                // Each side recruited characters: both were played.
                foreach (var playerNo in new[] { PlayerNo.Player1, PlayerNo.Player2 })
                    Assert.Contains(duel.GetPlayer(playerNo).UseCardRecords, r => r.StartsWith("CharacterCard:"));

                // The result shows once the server has ended the practice: the user is in no duel.
                TestHost.RunUntil(() => host.Entered.Contains(MVStateModule.State.DuelResult), 900);
                Assert.Null(host.User.DuelKind);
            }
        }

        [Fact]
        public void ARecordedDuelIsReplayedToTheSameEnd()
        {
            EvtaRel.Duel.Duel played;
            DuelSceneEndModule.DuelEndMessage end;
            using (var host = new TestHost())
            {
                GameSystem.Config.SetBool("AutoPVE", true);
                GameSystem.Config.SetBool("SaveObserveData", true);
                DuelFactory.CreateDuel(900000);
                played = RunToDuelEnd(out end);
            }

            // After a new start, the test menu's replay plays the saved match; the observer goes
            // back to the main menu at its end.
            using (var host = new TestHost())
            {
                EvtaRel.DuelSnapshot.ReplayJsonDuel(played.MyPlayerNo);
                var replayed = RunDuel(() => host.Entered.FindAll(s => s == MVStateModule.State.MainMenu).Count == 2);

                Assert.Equal(DuelType.Replay, replayed.DuelType);
                Assert.True(replayed.IsDuelEnd);
                Assert.Equal(played.Winner, replayed.Winner);
                Assert.Equal(played.Turn, replayed.Turn);
                foreach (var playerNo in new[] { PlayerNo.Player1, PlayerNo.Player2 })
                    Assert.Equal(played.GetPlayer(playerNo).HP, replayed.GetPlayer(playerNo).HP);
            }
        }

        [Fact]
        public void SlotMachineAIModulePlaysTheOpponentOfTheSlotMachineDuel()
        {
            using (var host = new TestHost())
            {
                new MVStateModule.SwitchToDuel
                {
                    DuelParameter = DuelTestHelper.CreateParameter(DuelType.SlotPVE, "SampleDeck1", "SampleDeck2", 3, hp: 10,
                        aiModes: new[] { AIMode.Disable, AIMode.AIPractice }),
                    DuelSceneParameter = new DuelSceneParameter(),
                }.Dispatch();

                int opponentWheel = -1;
                var wheelCards = new Dictionary<PlayerNo, List<string>>();
                // Each pick leaves its wheel only once the wheel has stopped at it: the card at the
                // wheel's centre and its end shake over.
                var picks = new List<bool>();
                GameSystem.Dispatcher.RegisterHandler<RemoveCharacterFromCardWheelMessage>(m =>
                {
                    var mine = m.Player == GameSystem.FindModule<DuelModule>().Duel.MyPlayerNo;
                    var wheel = UnityEngine.Object.FindObjectsOfType(typeof(ZenviRen.DuelScene.CardWheel)).Cast<ZenviRen.DuelScene.CardWheel>().Single(w => (w.name == "MyWheel") == mine);
                    var centre = wheel.transform.FindChildByName<UnityEngine.RectTransform>("CenterPivot").anchoredPosition.x;
                    picks.Add(!DG.Tweening.DOTween.IsTweening(wheel.gameObject.FindChild<UnityEngine.RectTransform>("CardSlotPivot"))
                        && wheel.GetComponentsInChildren<CardWheelSlot>().Any(s => s.CardName == m.CardName && Math.Abs(s.Rect.anchoredPosition.x - centre) < 0.1f));
                }, priority: HandlerPriority.VeryEarly);
                DuelSceneEndModule.DuelEndMessage end;
                // Both machines spin on either side's turn: the user presses the scene's slot
                // machine button (a press sends MVUIDown) whenever it is shown.
                var duel = RunToDuelEnd(out end, d =>
                {
                    var slotDuel = (SlotMachineDuel)d;
                    if (opponentWheel < 0)
                    {
                        opponentWheel = slotDuel.GetCardWheel(PlayerNo.Player2).GetCardList().Count;
                        foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList())
                            wheelCards[playerNo] = slotDuel.GetCardWheel(playerNo).GetCardList().Select(c => c.Name).ToList();
                    }
                    if (!d.IsDuelEnd && d.Phase == Phase.SlotSpinningPhase && UnityEngine.Object.FindObjectOfType<SlotMachineButton>() != null)
                        GameSystem.Dispatch(new MVUIInputModule.MVUIDown(), "Front UI Layer/SlotMachineButton");
                });

                Assert.Equal(DuelType.SlotPVE, end.DuelType);
                Assert.True(duel.GetPlayer(duel.Winner.GetOppositePlayerNo()).HP <= 0);
                // Only the AI module stops Player2's machine: each stop recruits from its wheel.
                Assert.True(((SlotMachineDuel)duel).GetCardWheel(PlayerNo.Player2).GetCardList().Count < opponentWheel);
                // The scene's two wheels took their side's cards from SetCardWheelMessage.
                var wheels = UnityEngine.Object.FindObjectsOfType(typeof(ZenviRen.DuelScene.CardWheel)).Cast<ZenviRen.DuelScene.CardWheel>().ToList();
                Assert.Equal(2, wheels.Count);
                foreach (var wheel in wheels)
                {
                    var side = wheel.name == "MyWheel" ? duel.MyPlayerNo : duel.MyPlayerNo.GetOppositePlayerNo();
                    Assert.All(wheel.GetComponentsInChildren<CardWheelSlot>(), slot => Assert.Contains(slot.CardName, wheelCards[side]));
                }
                Assert.NotEmpty(picks);
                Assert.All(picks, Assert.True);
            }
        }
    }
}
