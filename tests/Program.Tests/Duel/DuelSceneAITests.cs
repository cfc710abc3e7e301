using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using Scheduler = ZenviRen.Presentation.Scheduler;

namespace Program.Tests.Duel
{
    /// <summary>
    /// The AI sides of a duel as the duel scene plays them: the duel module applies each action,
    /// the PresentationInterpreter turns its executions into shots, the scheduler plays them, and
    /// the AI modules act on the phases shown. The duel scene's own parts that are not in the build
    /// stand in here: the shot factory (phases only) and the main module (the clock, the
    /// automatic phases, the local player's slot machine).
    /// </summary>
    public class DuelSceneAITests : IDisposable
    {
        public DuelSceneAITests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
            Scheduler.Clear();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            Scheduler.Clear();
            EngineHost.Reset();
        }

        private static object Create(string typeName, params object[] args)
        {
            var type = typeof(DuelModule).Assembly.GetType(typeName, true);
            return Activator.CreateInstance(type, args);
        }

        [Fact]
        public void SlotMachineAIModulePlaysTheOpponentOfTheSlotMachineDuel()
        {
            var duelModule = (DuelModule)Create("ZenviRen.SlotMachinePveModule");
            GameSystem.RegisterModule(duelModule);
            GameSystem.RegisterModule(new PresentationInterpreter());
            GameSystem.RegisterModule(new PhaseShotFactory());
            // As DuelFactory.CreateDuelModules makes it for SlotPVE.
            GameSystem.RegisterModule((IModule)Create("ZenviRen.DuelScene.SlotMachineAIModule", PlayerNo.Player2));
            var scene = new DuelSceneStandIn();
            GameSystem.RegisterModule(scene);

            duelModule.CreateDuel(DuelTestHelper.CreateParameter(DuelType.SlotPVE, "SampleDeck1", "SampleDeck2", 3,
                aiModes: new[] { AIMode.Disable, AIMode.AIPractice }));
            var duel = Assert.IsType<SlotMachineDuel>(duelModule.Duel);
            int opponentWheel = duel.GetCardWheel(PlayerNo.Player2).GetCardList().Count;
            duelModule.StartDuel();

            for (int frames = 0; !duel.IsDuelEnd && frames < 20000; frames++)
            {
                EngineHost.Frame();
                GameSystem.Update();
            }

            Assert.True(duel.IsDuelEnd);
            Assert.True(duel.GetPlayer(duel.Winner.GetOppositePlayerNo()).HP <= 0);
            // Only the AI module stops Player2's machine: each stop recruits from its wheel.
            Assert.True(duel.GetCardWheel(PlayerNo.Player2).GetCardList().Count < opponentWheel);
            Assert.Contains(Phase.SlotSpinningPhase, scene.PhasesShown);
        }

        [Fact]
        public void AIModulePlaysTheAISideOfAPracticeDuel()
        {
            var duelModule = new PracticeDuelModule();
            GameSystem.RegisterModule(duelModule);
            GameSystem.RegisterModule(new PresentationInterpreter());
            GameSystem.RegisterModule(new PhaseShotFactory());
            // As DuelFactory.CreateDuelModules makes it for PVE.
            GameSystem.RegisterModule(new AIModule());
            var scene = new DuelSceneStandIn();
            GameSystem.RegisterModule(scene);

            duelModule.CreateDuel(DuelTestHelper.CreateParameter(DuelType.PVE, "SampleDeck1", "SampleDeck2", 7,
                aiModes: new[] { AIMode.Disable, AIMode.AIPractice }));
            var duel = duelModule.Duel;
            var opponent = duel.MyPlayerNo.GetOppositePlayerNo();
            duelModule.StartDuel();

            // The player waits a second in each main phase, then ends the turn.
            int frames = 0;
            int waited = 0;
            int playerTurns = 0;
            while (!duel.IsDuelEnd && frames++ < 200000)
            {
                EngineHost.Frame();
                GameSystem.Update();
                bool playerMainShown = scene.LastShown == Phase.MainPhase && scene.LastShownFor == duel.MyPlayerNo;
                if (playerMainShown && duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo && ++waited == 30)
                {
                    waited = 0;
                    playerTurns++;
                    duelModule.AddDuelAction(new DuelActionEndMainPhase(duel.MyPlayerNo, false));
                }
            }

            Assert.True(duel.IsDuelEnd);
            Assert.Equal(opponent, duel.Winner);
            Assert.True(playerTurns > 1);
            // Each of the AI's main phases was played by the AI; the player's side (Disable) was
            // left alone.
            Assert.Contains(duelModule.Actions, a => a.playerNo == opponent && a is DuelActionRecruitCharacter);
            Assert.DoesNotContain(duelModule.Actions, a => a.playerNo == duel.MyPlayerNo && (a is DuelActionRecruitCharacter
                || a is DuelActionUseActionCard || a is DuelActionMoveCharacter || a is ReplaceCard));
            Assert.Equal(playerTurns, duelModule.Actions.Count(a => a.playerNo == duel.MyPlayerNo && a is DuelActionEndMainPhase));
        }

        /// <summary>
        /// Stands in for AIPracticeDuelModule (not in the build: it needs ScenarioDuelModule and the
        /// cutscenes): a PVE duel module whose actions go through PveModule.AddDuelAction.
        /// </summary>
        private class PracticeDuelModule : DuelModule
        {
            private static readonly System.Reflection.MethodInfo pveAddDuelAction =
                typeof(DuelModule).Assembly.GetType("ZenviRen.PveModule", true).GetMethod("AddDuelAction",
                    new[] { typeof(IDuelAction), typeof(EvtaRel.Duel.Duel), typeof(IPresentationInterpreter) });

            public readonly List<IDuelAction> Actions = new List<IDuelAction>();

            public override void AddDuelAction(IDuelAction action)
            {
                if (Duel.IsDuelEnd)
                {
                    return;
                }

                Actions.Add(action);
                pveAddDuelAction.Invoke(null, new object[] { action, Duel, GameSystem.FindModule<PresentationInterpreter>() });
            }

            public override void GiveUpDuel()
            {
            }

            public override void Finish(ZenviRen.Protocol.PVPResult result, Action success, Action failed)
            {
                success();
            }
        }

        /// <summary>
        /// The phase shots of the duel scene's PresentationShotFactory (not in the build: it needs
        /// the board and the trigger presentation), with no radar time.
        /// </summary>
        private class PhaseShotFactory : PresentationShotFactoryBase
        {
            [Shot]
            private PresentationShotBase OnHandle(SetPhase execution, EvtaRel.Duel.Duel duel)
            {
                switch (execution.Phase)
                {
                    case Phase.DrawPhase:
                        return new SetDrawPhaseShot(execution.PlayerNo, duel.MyPlayerNo == execution.PlayerNo);
                    case Phase.EveryTurnTriggerPhase:
                        return new SetEveryTurnTrigerPhaseShot(execution.PlayerNo, 0);
                    case Phase.MainPhase:
                        return new SetMainPhaseShot(execution.PlayerNo, 0);
                    default:
                        return new SetPhaseShot(execution.PlayerNo, execution.Phase, execution.Delay);
                }
            }
        }

        /// <summary>
        /// What DuelSceneMainModule does for these duels: it plays the presentation clock, ends each
        /// phase that the next one starts by itself, and plays the local player's slot machine
        /// (stops it when it can recruit, ends the action-card phase when there is no card to use).
        /// </summary>
        private class DuelSceneStandIn : Module
        {
            public readonly List<Phase> PhasesShown = new List<Phase>();
            public Phase LastShown;
            public PlayerNo LastShownFor;

            public override void Update()
            {
                Scheduler.Update(Time.deltaTime);
            }

            [Handler]
            private void OnHandle(SetPhaseMessage msg)
            {
                PhasesShown.Add(msg.PhaseToSet);
                LastShown = msg.PhaseToSet;
                LastShownFor = msg.Player;
                var duelModule = GameSystem.FindModule<DuelModule>();
                var duel = duelModule.Duel;
                switch (msg.PhaseToSet)
                {
                    case Phase.SlotSpinningPhase:
                        if (SlotMachineDuelCalculator.CheckRecruitAble(duel, duel.MyPlayerNo))
                        {
                            var stop = (IDuelAction)Activator.CreateInstance(typeof(IDuelAction).Assembly.GetType("EvtaRel.Duel.Action.StopSlotMachine", true),
                                duel.MyPlayerNo, msg.PhaseToSet, 0, 0);
                            duelModule.AddDuelAction(stop);
                        }
                        break;
                    case Phase.SlotActionCardPhase:
                        AddAction(duelModule, duel.CreateEndPhaseAction(duel.MyPlayerNo, msg.PhaseToSet, false));
                        break;
                }

                if (duel.IsAutoStartPhase(duel.GetNextPhase(msg.PhaseToSet)))
                {
                    AddAction(duelModule, duel.CreateEndPhaseAction(duel.TurnSide, msg.PhaseToSet, false));
                }
            }

            private static void AddAction(DuelModule duelModule, IDuelAction action)
            {
                if (duelModule.IsValidAction(action))
                {
                    duelModule.AddDuelAction(action);
                }
            }
        }
    }
}
