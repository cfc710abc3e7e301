/*
 * Checks the duel engine's rules on a bare duel, with no scene or server. Each test starts a board
 * in the main phase with DuelBoard and sets state with executions through
 * DuelProcessor.ProcessDuelExecution. It then runs actions through DuelProcessor.ExecuteAction or
 * the duel's own calls and asserts on HP, resources, zones, phase and records. ExecuteAction
 * returns the executions an action produced, and none for the refused actions tested here.
 * Serialize both proves that a refusal changed nothing and rebuilds a duel to resume.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Xunit;

namespace Program.Tests.Duel
{
    public class DuelRuleTests
    {
        [Fact]
        public void InvalidActionsAreRefusedAndChangeNothing()
        {
            var duel = DuelBoard.StartInMainPhase();
            var opponentCard = duel.GetPlayer(PlayerNo.Player2).GetHand().CardIdList[0];
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot5, "ThorThorOdinson");
            // This snapshot is compared after all four refusals, so any state change made by a
            // refused action fails the test.
            var before = duel.Serialize();

            // A recruit by Player2, a move from Slot5 to Slot11, and an end of the draw phase
            // while the duel stands in its main phase.
            var refused = new List<IDuelAction>
            {
                new DuelActionRecruitCharacter(PlayerNo.Player2, opponentCard, SlotEnum.Slot1),
                new DuelActionMoveCharacter(PlayerNo.Player1, SlotEnum.Slot5, SlotEnum.Slot11),
                new DuelActionEndDrawPhase(PlayerNo.Player1),
            };
            // Player1's first character card in hand, aimed at Slot5, where Thor was placed: a
            // recruit onto an occupied slot.
            var card = duel.GetPlayer(PlayerNo.Player1).GetHand().GetCardList()
                .First(c => duel.CardFactory.GetCardData(c).cardType.IsCharacterCard());
            refused.Add(new DuelActionRecruitCharacter(PlayerNo.Player1, card.CardId, SlotEnum.Slot5));

            foreach (var action in refused)
            {
                // The type name is the message, so a failure names the action that was let
                // through.
                Assert.False(DuelProcessor.ValidateAction(duel, action), action.GetType().Name);
                Assert.Empty(DuelProcessor.ExecuteAction(duel, action));
            }
            Assert.Equal(before, duel.Serialize());
        }

        [Fact]
        public void RecruitPaysTheCostAndEndsTheMainPhase()
        {
            var duel = DuelBoard.StartInMainPhase();
            var player = duel.GetPlayer(PlayerNo.Player1);
            DuelProcessor.ProcessDuelExecution(duel, new AddHandCard(PlayerNo.Player1, 4));
            DuelProcessor.ProcessDuelExecution(duel, new SetPlayerResourceCount(PlayerNo.Player1, 0, 0, -1, false));

            // The first slot the battlefield lists as empty, so this recruit is never refused for
            // an occupied slot.
            var slotEnum = duel.Battlefield.GetSlotEnumList().First(s => duel.Battlefield.GetSlot(s).IsEmpty());
            var rhino = new DuelActionRecruitCharacter(PlayerNo.Player1, 4, slotEnum);
            // With the resource count set to 0, card 4's recruit is not valid.
            Assert.False(rhino.Validate(duel));

            DuelProcessor.ProcessDuelExecution(duel, new SetPlayerResourceCount(PlayerNo.Player1, 3, 3, -1, false));
            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, rhino));

            // The count was 3 before and 2 after, so the recruit cost one resource.
            Assert.Equal(2, player.ResourceCount);
            Assert.False(player.GetHand().HasCard(4));
            Assert.Equal(4, duel.Battlefield.GetSlot(slotEnum).GetCharacter().CardId);
            // The recruit also ends the main phase, moving the duel on to the battle-line attack
            // phase, and the card's recruit count becomes 1.
            Assert.Equal(Phase.BattleLineAttackPhase, duel.Phase);
            Assert.Equal(1, duel.FindCardDesc(4).RecruitCount);
        }

        [Fact]
        public void MovingOntoAnEnemyFightsAndKnocksItOut()
        {
            var duel = DuelBoard.StartInMainPhase();
            var thor = DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot5, "ThorThorOdinson");
            DuelProcessor.ProcessDuelExecution(duel, new AddHandCard(PlayerNo.Player2, 101));
            // Card 101 is given to Player2, whose recruit script puts Squirrel Girl on Slot8 as
            // the target of Thor's move.
            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel,
                new DuelActionRecruitCharacterScript(PlayerNo.Player2, SlotEnum.Slot8, "SquirrelGirlDoreenAlleneGreen", false, null, true, 1)));
            // Thor's JustEntered flag is switched off before the move, so the move is tested on a
            // character that did not just enter.
            DuelProcessor.ProcessDuelExecution(duel, new SetCharacterFlag(thor.CardId, CharacterFlag.JustEntered, false));

            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, new DuelActionMoveCharacter(PlayerNo.Player1, SlotEnum.Slot5, SlotEnum.Slot8)));

            var slot8 = duel.Battlefield.GetSlot(SlotEnum.Slot8).GetCharacter();
            Assert.Equal(thor.CardId, slot8.CardId);
            Assert.Null(duel.Battlefield.GetSlot(SlotEnum.Slot5).GetCharacter());
            // One move settles the fight: Thor takes Slot8 with 5 HP, card 101 goes to its owner's
            // used zone, and Player1's KnockOut record and the card's own knockout count both
            // reach 1.
            Assert.Equal(5, slot8.GetHp());
            Assert.Contains(101, duel.GetPlayer(PlayerNo.Player2).GetUsedZone().CardIdList);
            Assert.Equal(1, duel.GetPlayer(PlayerNo.Player1).Records.Get(ObjectiveType.KnockOut));
            Assert.Equal(1, duel.FindCardDesc(101).KnockoutCount);
        }

        [Fact]
        public void DefenderStrikesBackUnlessTheAttackerIsRanged()
        {
            var duel = DuelBoard.StartInMainPhase();
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot5, "VenomEdwardBrock");
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot4, "SquirrelGirlDoreenAlleneGreen");
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot6, "WaspJanetVanDyne");

            // Both results are computed with DefenderCounterRatio and no action is run: Squirrel
            // Girl strikes from Slot4 and Wasp from Slot6, each at Venom on Slot5.
            var melee = DuelCalculator.MoveCombatResult(duel, duel.Battlefield.GetSlot(SlotEnum.Slot4).GetCharacter().CardId,
                duel.Battlefield.GetSlot(SlotEnum.Slot5).GetCharacter().CardId, DuelConstant.DefenderCounterRatio);
            var ranged = DuelCalculator.MoveCombatResult(duel, duel.Battlefield.GetSlot(SlotEnum.Slot6).GetCharacter().CardId,
                duel.Battlefield.GetSlot(SlotEnum.Slot5).GetCharacter().CardId, DuelConstant.DefenderCounterRatio);

            var venomHp = duel.Battlefield.GetSlot(SlotEnum.Slot5).GetCharacter().GetHp();
            // Both hits take 1 HP off Venom, but only the melee attacker takes 1 damage back; the
            // ranged one takes 0.
            Assert.Equal(1, melee.Attacker.Damage);
            Assert.Equal(venomHp - 1, melee.Defender.Hp);
            Assert.Equal(0, ranged.Attacker.Damage);
            Assert.Equal(venomHp - 1, ranged.Defender.Hp);
        }

        [Fact]
        public void BattleLineStrikesTheLeaderAndExhaustsItsCharacters()
        {
            var duel = DuelBoard.StartInMainPhase();
            var line = new[] { SlotEnum.Slot1, SlotEnum.Slot2, SlotEnum.Slot3 };
            foreach (var slot in line)
            {
                DuelBoard.Place(duel, PlayerNo.Player1, slot, "GhostRiderJohnathonBlaze");
            }
            var opponent = duel.GetPlayer(PlayerNo.Player2);
            int hp = opponent.HP;

            // Ending the main phase, then the phase after it, runs the battle-line attack; the
            // second call's executions hold the single AllOutAttack.
            DuelProcessor.ExecuteAction(duel, new DuelActionEndMainPhase(PlayerNo.Player1, false));
            var executions = DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false));

            var attack = executions.OfType<AllOutAttack>().Single();
            Assert.Equal(3, attack.CombatPerSlotResults.Count);
            // There is one result per slot of the line and 9 HP off the opponent in all. Each
            // attacker is then left with attack 1 and the BattleLineAttack flag, and the duel has
            // moved on to the draw phase.
            Assert.Equal(hp - 9, opponent.HP);
            foreach (var slot in line)
            {
                var character = duel.Battlefield.GetSlot(slot).GetCharacter();
                Assert.True(character.HasFlag(CharacterFlag.BattleLineAttack));
                Assert.Equal(1, character.GetAttack());
            }
            Assert.Equal(Phase.DrawPhase, duel.Phase);
        }

        [Fact]
        public void LeaderAtZeroEndsTheDuelAndBothAtZeroIsADraw()
        {
            var duel = DuelBoard.StartInMainPhase();
            // The script drops Player2's leader to 0: the duel ends with Player1 as winner, and
            // after that even an end of the main phase is not valid.
            DuelProcessor.ExecuteAction(duel, new SetLeaderHpScript(PlayerNo.Player2, 0, 30));
            Assert.True(duel.IsDuelEnd);
            Assert.Equal(PlayerNo.Player1, duel.Winner);
            Assert.True(duel.CreateFinishRecord(PlayerNo.Player1).isWin);
            Assert.False(DuelProcessor.ValidateAction(duel, new DuelActionEndMainPhase(PlayerNo.Player1, false)));

            var draw = DuelBoard.StartInMainPhase();
            // Executions set both leaders' HP directly, Player2's to -2. The trigger pass's
            // executions are then applied one by one, and after them the duel has ended with the
            // Neutral winner, a draw for either side.
            DuelProcessor.ProcessDuelExecution(draw, new SetLeaderHp(PlayerNo.Player1, 0, 30, true, false));
            DuelProcessor.ProcessDuelExecution(draw, new SetLeaderHp(PlayerNo.Player2, -2, 32, true, false));
            foreach (var execution in TriggerProcessor.ProcessTrigger(draw))
            {
                DuelProcessor.ProcessDuelExecution(draw, execution);
            }
            Assert.True(draw.IsDuelEnd);
            Assert.Equal(PlayerNo.Neutral, draw.Winner);
            Assert.True(draw.CreateFinishRecord(PlayerNo.Player2).isDraw);
        }

        [Fact]
        public void EventCardHitsOnlyWhatItsTargettingAllows()
        {
            var duel = DuelBoard.StartInMainPhase();
            var enemy = DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot7, "ThorThorOdinson");
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot8, "RhinoAlekseiMikhailovichSytsevich");
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot1, "RhinoAlekseiMikhailovichSytsevich");
            DuelProcessor.ProcessDuelExecution(duel, new AddHandCard(PlayerNo.Player1, 11));
            DuelProcessor.ProcessDuelExecution(duel, new SetPlayerResourceCount(PlayerNo.Player1, 5, 5, -1, false));

            // Card 11 in hand with 5 resources is refused on the player's own Slot1, on empty
            // Slot2 and with no target.
            Assert.False(new DuelActionUseActionCard(PlayerNo.Player1, 11, SlotEnum.Slot1).Validate(duel));
            Assert.False(new DuelActionUseActionCard(PlayerNo.Player1, 11, SlotEnum.Slot2).Validate(duel));
            Assert.False(new DuelActionUseActionCard(PlayerNo.Player1, 11, null).Validate(duel));

            int rhinoHp = duel.Battlefield.GetSlot(SlotEnum.Slot8).GetCharacter().GetHp();
            var executions = DuelProcessor.ExecuteAction(duel, new DuelActionUseActionCard(PlayerNo.Player1, 11, SlotEnum.Slot7));

            // Aimed at Slot7, the card's trigger hits only Thor, which drops from 5 to 2 HP while
            // Rhino beside it keeps its HP. Resources fall from 5 to 3, the card goes to the used
            // zone, and unlike a recruit it leaves the duel in the main phase.
            var trigger = executions.OfType<TriggerExecution>().Single();
            Assert.Equal(enemy.CardId, trigger.Targets.Single().CharacterId);
            Assert.Equal(5 - 3, duel.Battlefield.GetSlot(SlotEnum.Slot7).GetCharacter().GetHp());
            Assert.Equal(rhinoHp, duel.Battlefield.GetSlot(SlotEnum.Slot8).GetCharacter().GetHp());
            Assert.Equal(3, duel.GetPlayer(PlayerNo.Player1).ResourceCount);
            Assert.Contains(11, duel.GetPlayer(PlayerNo.Player1).GetUsedZone().CardIdList);
            Assert.Equal(Phase.MainPhase, duel.Phase);
        }

        [Fact]
        public void TargetOrdersPickByStatAndByDistance()
        {
            var duel = DuelBoard.StartInMainPhase();
            var source = DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot1, "WaspJanetVanDyne");
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot12, "SquirrelGirlDoreenAlleneGreen");
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot5, "ThorThorOdinson");
            DuelBoard.Place(duel, PlayerNo.Player2, SlotEnum.Slot9, "WarMachineJamesRhodes");

            // Builds one enemy-filtered rule from the source slot with a single order; the
            // TargetCount parameter of 1 asks for one target.
            TargettingData Enemies(TargetOrder order) => new TargettingData(new List<TargettingInfo>
            {
                new TargettingInfo(TargettingBase.SourceSlot, new List<TargettingFilter> { TargettingFilter.Enemy }, new List<TargetOrder> { order }),
            }, false);
            var one = new Dictionary<string, string> { { "TargetCount", "1" } };

            SlotEnum Pick(TargetOrder order) => Targetting.GetTargets(duel, PlayerNo.Player1, source, Enemies(order), one).Single().SlotEnum.Value;
            // Seen from Wasp on Slot1, Thor on Slot5 has the most attack and is the nearest enemy,
            // while War Machine on Slot9 has the least HP.
            Assert.Equal(SlotEnum.Slot5, Pick(TargetOrder.MaximumAttack));
            Assert.Equal(SlotEnum.Slot9, Pick(TargetOrder.MinimumHp));
            Assert.Equal(SlotEnum.Slot5, Pick(TargetOrder.Nearest));

            // The All order returns every enemy even with TargetCount 1. The slots are sorted
            // before the check, so their order is not part of the test.
            var all = Targetting.GetTargets(duel, PlayerNo.Player1, source, Enemies(TargetOrder.All), one);
            Assert.Equal(new[] { SlotEnum.Slot5, SlotEnum.Slot9, SlotEnum.Slot12 }, all.Select(t => t.SlotEnum.Value).OrderBy(s => s));

            var minimum = new Dictionary<string, string> { { "MinimumTargetCount", "4" } };
            // A MinimumTargetCount of 4 with only three enemies on the board gives no targets at
            // all.
            Assert.Empty(Targetting.GetTargets(duel, PlayerNo.Player1, source, Enemies(TargetOrder.MinimumTarget), minimum));
        }

        [Fact]
        public void SlotConditionsActWhenACharacterEntersOrTheTurnBegins()
        {
            var duel = DuelBoard.StartInMainPhase();
            var player = duel.GetPlayer(PlayerNo.Player1);
            // Script actions put a cosmic cube of 3 on Slot6 and a lock on Slot4, and the player
            // is given 2 resources.
            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, new ChangeCosmicCubeScript(PlayerNo.Player1, SlotEnum.Slot6, 3)));
            Assert.NotEmpty(DuelProcessor.ExecuteAction(duel, new ChangeSlotLockScript(PlayerNo.Player1, SlotEnum.Slot4, true)));
            DuelProcessor.ProcessDuelExecution(duel, new SetPlayerResourceCount(PlayerNo.Player1, 2, 0, -1, false));

            Assert.False(new DuelActionRecruitCharacterScript(PlayerNo.Player1, SlotEnum.Slot4, "ThorThorOdinson", true, null, true, 1).Validate(duel));
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot6, "SquirrelGirlDoreenAlleneGreen");
            // Entering Slot6 collects its 3 resources: 2 becomes 5, the slot has none left, and
            // the AcquireResources record counts 3.
            Assert.Equal(5, player.ResourceCount);
            Assert.False(duel.Battlefield.GetSlot(SlotEnum.Slot6).HasResource());
            Assert.Equal(3, player.Records.Get(ObjectiveType.AcquireResources));

            // A condition with Damage 1 and Duration 3 is built, its id is registered with the
            // duel, and it is set on Slot6 through the executions the factory returns.
            var burn = SlotConditionFactory.Create(duel, -1, duel.GetNextConditionId(), new Dictionary<string, string>
            {
                { "Condition", "DamageOverTimeSlotCondntion" }, { "Damage", "1" }, { "Duration", "3" },
            });
            DuelProcessor.ProcessDuelExecution(duel, new RegisterConditionId(burn.ConditionId));
            foreach (var execution in SlotConditionFactory.CreateSetSlotConditionExecution(duel, SlotEnum.Slot6, burn))
            {
                DuelProcessor.ProcessDuelExecution(duel, execution);
            }
            var girl = duel.Battlefield.GetSlot(SlotEnum.Slot6).GetCharacter();
            int hp = girl.GetHp();

            // End phases run until Player2's turn-begin trigger phase, the first turn begin after
            // setup. It takes 1 HP, and the Duration 3 condition is still on the slot.
            while (!(duel.Phase == Phase.EveryTurnTriggerPhase && duel.TurnSide == PlayerNo.Player2))
            {
                DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false));
            }
            Assert.Equal(hp - 1, girl.GetHp());
            Assert.NotNull(duel.Battlefield.GetSlot(SlotEnum.Slot6).FindConditionById(burn.ConditionId));
        }

        [Fact]
        public void SlotHealLandsAtEachTurnBeginUntilItsDurationIsOver()
        {
            var duel = DuelBoard.StartInMainPhase();
            var thor = DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot5, "ThorThorOdinson");
            // Thor is set to 1 HP so that each heal of 1 shows: 2, 3 and 4 after the three turn
            // begins.
            DuelProcessor.ProcessDuelExecution(duel, new SetCharacterHp(thor.CardId, 1, 0));
            var heal = SlotConditionFactory.Create(duel, -1, duel.GetNextConditionId(), new Dictionary<string, string>
            {
                { "Condition", "HealOverTimeSlotCondntion" }, { "HpEnhance", "1" }, { "Duration", "3" },
            });
            DuelProcessor.ProcessDuelExecution(duel, new RegisterConditionId(heal.ConditionId));
            foreach (var execution in SlotConditionFactory.CreateSetSlotConditionExecution(duel, SlotEnum.Slot5, heal))
            {
                DuelProcessor.ProcessDuelExecution(duel, execution);
            }

            // Each side's turn begin heals once; the third ends the condition.
            for (int turnBegins = 1; turnBegins <= 3; turnBegins++)
            {
                // The target is the side opposite the current turn. Waiting for the current side
                // would end the loop at once from the second pass on, because the duel already
                // stands in that side's trigger phase.
                var side = duel.TurnSide.GetOppositePlayerNo();
                while (!(duel.Phase == Phase.EveryTurnTriggerPhase && duel.TurnSide == side))
                {
                    DuelProcessor.ExecuteAction(duel, duel.CreateEndPhaseAction(false));
                }
                Assert.Equal(1 + turnBegins, thor.GetHp());
            }
            // After the third turn begin, the Duration 3 condition is gone from the slot.
            Assert.Null(duel.Battlefield.GetSlot(SlotEnum.Slot5).FindConditionById(heal.ConditionId));
        }

        [Fact]
        public void SerializedDuelResumesWhereItStood()
        {
            var duel = DuelBoard.StartInMainPhase();
            DuelBoard.Place(duel, PlayerNo.Player1, SlotEnum.Slot2, "VenomEdwardBrock");
            var json = duel.Serialize();

            // The resumed duel is rebuilt from the JSON alone, with the original duel's tables
            // passed in.
            var resumed = ResumeDuel.DeserializeServerDuel(json, duel.CardFactory, duel.TriggerTable, duel.SynergyTable,
                duel.CardEnhanceTable, duel.TurnByCosmicFragmentTable);

            Assert.Equal(json, resumed.Serialize());
            Assert.Equal(duel.GetPlayer(PlayerNo.Player1).GetHand().GetCardList().Select(c => c.Name),
                resumed.GetPlayer(PlayerNo.Player1).GetHand().GetCardList().Select(c => c.Name));
            // Acting on the resumed duel moves only that duel to the battle-line attack phase; the
            // original stays in its main phase, so the two share no phase state.
            Assert.NotEmpty(DuelProcessor.ExecuteAction(resumed, new DuelActionEndMainPhase(PlayerNo.Player1, false)));
            Assert.Equal(Phase.BattleLineAttackPhase, resumed.Phase);
            Assert.Equal(Phase.MainPhase, duel.Phase);
        }

        [Fact]
        public void ExecutionsTravelByNameAndJson()
        {
            var duel = DuelBoard.StartInMainPhase();
            var items = duel.ExecuteAction(new DuelActionEndMainPhase(PlayerNo.Player1, false));

            // The duel's own ExecuteAction returns each execution as a name and data pair, and
            // ExecutionFactory rebuilds the single SetPhase from them.
            var setPhase = (SetPhase)ExecutionFactory.Create(items.Single().name, items.Single().data);
            Assert.Equal(Phase.BattleLineAttackPhase, setPhase.Phase);
            // The first end of the main phase was applied, so the same action yields nothing the
            // second time.
            Assert.Empty(duel.ExecuteAction(new DuelActionEndMainPhase(PlayerNo.Player1, false)));
        }
    }
}
