/*
 * Runs duel flows two ways: a logic-only duel that loops actions chosen by AIBrain until one side
 * wins, and a full game session that checks a cutscene line for the opponent does not block the
 * player's leader from speaking. The constructor and Dispose reset EngineHost and GameSystem, so
 * each test starts from a fresh engine and module set.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using ZenviRen.Data;
using AIBrain = ZenviRen.DuelScene.AIBrain;
using Leader = ZenviRen.DuelScene.Leader;

namespace Program.Tests.Duel
{
    public class DuelFlowTests : IDisposable
    {
        public DuelFlowTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        [Fact]
        public void TwoAIPlayersPlayADuelToAWinner()
        {
            // The AI practice pairing with AutoPVE on: the player's side auto-duels.
            var parameter = DuelTestHelper.CreateParameter(DuelType.PVE, "SampleDeck1", "SampleDeck2", 7,
                aiModes: new[] { AIMode.AutoDuel, AIMode.AIPractice });
            var duel = DuelTestHelper.CreateDuel(parameter);
            DuelProcessor.ExecuteAction(duel, new DuelActionStartDuel(duel.MyPlayerNo));

            int steps = 0;
            var decisions = new int[2];
            // The step cap bounds a duel that never ends to 2000 actions; the loop then exits and
            // the IsDuelEnd assertion after it fails instead of hanging.
            while (!duel.IsDuelEnd && steps++ < 2000)
            {
                IDuelAction action;
                // When the phase after the current one starts on its own, the step only ends the
                // current phase and no AI is asked, so the brain is consulted only where a side
                // must choose.
                if (duel.IsAutoStartPhase(duel.GetNextPhase(duel.Phase)))
                {
                    action = duel.CreateEndPhaseAction(false);
                }
                else
                {
                    // The main phase: the side to play thinks with the tasks of its AI mode.
                    var brain = new AIBrain(duel, duel.TurnSide, duel.GetAIPlayer(duel.TurnSide));
                    // Whatever the brain picks must be a real action by the side whose turn it is;
                    // a null or wrong-side action fails here before it is executed.
                    action = DuelTestHelper.RunBrain(brain, brain.Think());
                    Assert.NotNull(action);
                    Assert.Equal(duel.TurnSide, action.playerNo);
                    // Indexed by the turn side's number, so decisions[0] and decisions[1] count
                    // each side's choices separately.
                    decisions[(int)duel.TurnSide]++;
                }
                // Every executed action must give a non-empty result; an action the processor
                // ignores would stall the loop until the cap.
                Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, action));
            }

            Assert.True(duel.IsDuelEnd);
            // Both counts above zero prove both AI modes actually played, not only one side ending
            // phases.
            Assert.True(decisions[0] > 0 && decisions[1] > 0);
            var winner = duel.GetPlayer(duel.Winner);
            var loser = duel.GetPlayer(duel.Winner.GetOppositePlayerNo());
            // The duel's winner must be the side still standing: the loser at or below 0 HP, the
            // winner above it.
            Assert.True(loser.HP <= 0 && winner.HP > 0);
            Assert.True(duel.CreateFinishRecord(duel.Winner).isWin);
        }

        /// <summary>
        /// In a duel, a cutscene line for the opponent's leader leaves the player's leader free to
        /// speak: its start-of-turn line, from the leader speech tables, then shows its bubble.
        /// </summary>
        [Fact]
        public void ACutsceneLineForTheOpponentLeavesMyLeaderFreeToSpeak()
        {
            using (var host = new TestHost())
            {
                Story.CampaignTests.LayOutDuelSceneBackground();
                host.CloseAttendancePopup();
                host.SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Infinity).Dispatch(), MVStateModule.State.Infinity);
                host.SwitchAndWait(() => new ZenviRen.UI.InfinityMode.InfinityModeSceneUI.StartDuel().Dispatch(), MVStateModule.State.Duel);
                var duel = GameSystem.FindModule<ZenviRen.DuelModule>().Duel;
                var leader = GameSystem.FindModule<ZenviRen.DuelScene.BattlefieldModule>().GetLeader(duel.MyPlayerNo);
                // Waiting until the leader is silent makes sure that a later IsSpeaking comes from
                // the lines dispatched below, not from an earlier one.
                host.Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo && !leader.IsSpeaking, 3000);

                // The leader speech tables (not shipped here), as they load: one start-of-turn line
                // for the player's leader, allowed in this mode.
                var speech = JsonConvert.DeserializeObject<LeaderSpeechData>("{OptionKey:'Test'}");
                typeof(LeaderSpeechData).GetProperty("StartOfTurn").SetValue(speech, new[] { "Let's go!" });
                DB.LeaderSpeechDataRepository.LeaderSpeechData[DB.LeaderDataRepository.GetOriginalLeaderName(leader.Name)] = speech;
                // The template keyed "Test" matches the speech entry's OptionKey and allows
                // start-of-turn lines.
                typeof(LeaderSpeechDataRepository).GetProperty("SpeechAvailabilityTemplates").SetValue(DB.LeaderSpeechDataRepository,
                    JsonConvert.DeserializeObject<Dictionary<string, SpeechAvailabilityData>>("{Test:{AllowStartOfTurn:true}}"));
                typeof(LeaderSpeechDataRepository).GetProperty("StageOptionData").SetValue(DB.LeaderSpeechDataRepository,
                    JsonConvert.DeserializeObject<Dictionary<string, StageOptionData>>("{PvpMode:{My:true}}"));

                // A one-second cutscene line aimed at the opponent, sent first, so that the
                // player's line below is asked for while it is running.
                new Leader.LeaderCutsceneSpeech { SpeechTarget = Leader.SpeechTarget.Opponent, SpeechFunc = () => "...", Duration = 1 }.Dispatch();
                new Leader.LeaderNormalSpeech { SpeechType = Leader.SpeechType.StartOfTurn, SpeechTarget = Leader.SpeechTarget.Me, LeaderName = leader.Name }.Dispatch();
                // Passes only if the player's leader starts speaking while the opponent's cutscene
                // line runs.
                host.Wait(() => leader.IsSpeaking);
            }
        }
    }
}
