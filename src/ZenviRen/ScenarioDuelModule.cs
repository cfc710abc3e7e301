/*
 * Drives a PvE duel from a Scenario. Every action added through AddDuelAction is followed by a
 * wave step and a pass over the scenario's instructions, and each instruction fires while it has
 * uses left and its conditions hold. IsValidAction narrows what the player may do while the duel
 * names a card that must be used, or while a yielding cutscene has not yet yielded. The Dev flag
 * read in OnRegistered decides IsConfigDev and IsConfigNotDev conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Cutscene;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;
using Melvezo;
using static Melvezo.GameSystem;

namespace ZenviRen
{
    abstract class ScenarioDuelModule : PveModule
    {
        public Scenario Scenario;
        private bool isDev = false;

        protected ScenarioDuelModule()
        {
        }

        public override void OnRegistered()
        {
            base.OnRegistered();

            string env = Melvezo.GameSystem.Config.Get("FeatureMatrix");
            // Both Dev and Master count as development; any other value, or none, leaves isDev
            // false.
            isDev = env == "Dev" || env == "Master";
        }

        public override void StartDuel()
        {
            if (Scenario != null)
            {
                foreach (var before in Scenario.beforeStartDuelInsctruction)
                {
                    ProcessInstruction(before);
                }
            }

            {
                bool debugDuelMode = Config.GetBool("DebugDuelMode", false);
                if (debugDuelMode)
                {
                    var debugDuelAction = new StartDebugDuel(Duel.MyPlayerNo);
                    AddDuelAction(debugDuelAction);
                }

                AddStartDuelAction();
            }
        }

        /// <summary>
        /// The card restriction is checked first and wins over the cutscene wait. Only when neither
        /// applies does the engine's own validation decide.
        /// </summary>
        public override bool IsValidAction(IDuelAction action)
        {
            if (!string.IsNullOrEmpty(Duel.checkCardName))
            {
                return ValidateBlockAnotherAction(action);
            }

            if (Duel.HasFlag(DuelFlag.WaitYieldCutscene))
            {
                return ValidateWaitYieldAction(action);
            }

            return DuelProcessor.ValidateAction(Duel, action);
        }

        /// <summary>
        /// Accepts an action only when it uses a card from the local player's deck or hand whose
        /// name equals checkCardName, and such an action must still pass normal validation. All-out
        /// attacks map to -2 and any other action to -1, so they are turned away unless such an ID
        /// is in the list.
        /// </summary>
        bool ValidateBlockAnotherAction(IDuelAction action)
        {
            Player myPlayer = Duel.GetPlayer(Duel.MyPlayerNo);
            List<CardDesc> cardList = myPlayer.GetDeck().GetCards();
            List<int> myCardIdList = new List<int>();
            foreach (var desc in cardList)
            {
                if (desc.Name == Duel.checkCardName)
                {
                    myCardIdList.Add(desc.CardId);
                }
            }

            Hand hand = myPlayer.GetHand();
            foreach (int cardId in hand.CardIdList)
            {
                CardDesc desc = Duel.FindCardDesc(cardId);
                if (desc.Name == Duel.checkCardName
                    && !myCardIdList.Contains(desc.CardId))
                {
                    myCardIdList.Add(desc.CardId);
                }
            }

            int cardid = -1;

            if (action is DuelActionUseActionCard useActionCard)
            {
                cardid = useActionCard.cardId;
            }

            if (action is DuelActionRecruitCharacter recruitActionCard)
            {
                cardid = recruitActionCard.cardId;
            }

            if (action is AllOutAttackAction allOutAction)
            {
                cardid = -2;
            }

            if (myCardIdList.Contains(cardid))
            {
                var isValid = DuelProcessor.ValidateAction(Duel, action);

                return isValid;
            }
            else
            {
                // The first rejection for a given card plays the block dialogue, if a key is set,
                // and remembers that card; repeated tries with the same card are rejected
                // silently. Example: after card 12 was refused once, trying 12 again shows
                // nothing, while trying 7 shows the dialogue and makes 7 the remembered card. The
                // cutscene goes through this.AddDuelAction, so it also causes a wave step and a
                // scenario pass.
                if (Duel.preCheckCardID != cardid)
                {
                    Duel.preCheckCardID = cardid;
                    if (!string.IsNullOrEmpty(Duel.dialogueKeyWhenBlock))
                    {
                        var cutSceneAction = new PlayCutsceneByKey(Duel.MyPlayerNo, Duel.dialogueKeyWhenBlock);
                        this.AddDuelAction(cutSceneAction);
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Until the CutsceneController reports Yielded, only cutscene-playing actions,
        /// phase-advancing actions and SetDuelFlagScript are passed on to validation. Every other
        /// action is refused.
        /// </summary>
        bool ValidateWaitYieldAction(IDuelAction action)
        {
            CutsceneController cutsceneController = FindModule<CutsceneController>();

            if (cutsceneController.Yielded)
            {
                return DuelProcessor.ValidateAction(Duel, action);
            }
            else
            {
                if (action is PlayCutsceneByKey )
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is PlayCutsceneScript)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is DoPhaseAction doPhase)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is DuelActionEndTurnBeginPhase endTurnBeginPhase)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is DuelActionEndMainPhase endMainPhase)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is DuelActionEndDrawPhase endDrawPhase)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is EndTurnEndPhase endTurnEndPhase)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }
                else if (action is SetDuelFlagScript flagScript)
                {
                    return DuelProcessor.ValidateAction(Duel, action);
                }

                return false;
            }
        }

        /// <summary>
        /// The order matters: the action is processed first, then a WaveProgressAction for the same
        /// player, and only then is the scenario re-checked against the updated duel.
        /// </summary>
        public override void AddDuelAction(IDuelAction duelAction)
        {
            base.AddDuelAction(duelAction);
            base.AddDuelAction(new WaveProgressAction(duelAction.playerNo));
            ProcessScenario();
        }

        public void ProcessScenario()
        {
            if (Scenario != null)
            {
                foreach (var instruction in Scenario.Instructions)
                {
                    ProcessInstruction(instruction);
                }
            }
        }

        /// <summary>
        /// Remains is the number of times the instruction may still fire, and it is skipped at zero
        /// or below. The first IsConfigDev or IsConfigNotDev condition, if any, sets the config
        /// result; without one the result stays true. CheckConditions and Validate must also pass.
        /// Example: Remains 1 with IsConfigDev fires once on a dev config and drops to 0.
        /// </summary>
        protected void ProcessInstruction(Instruction instruction)
        {
            if (instruction.Remains > 0)
            {
                bool conditionResult = true;
                foreach (var condition in instruction.Conditions)
                {
                    if (condition is IsConfigDev)
                    {
                        conditionResult = isDev;
                        break;
                    }else if (condition is IsConfigNotDev)
                    {
                        conditionResult = !isDev;
                        break;
                    }
                }

                if (instruction.CheckConditions(Duel) && instruction.Validate(Duel))
                {
                    if (conditionResult)
                    {
                        instruction.Remains -= 1;

                        var actions = instruction.Process(Duel);
                        foreach (var action in actions)
                        {
                            // Actions go through the base AddDuelAction, so they add no wave step
                            // and do not re-enter ProcessScenario while Scenario.Instructions is
                            // being enumerated. Process results are sent first, then the fixed
                            // Actions.
                            base.AddDuelAction(action);
                        }

                        foreach (var action in instruction.Actions)
                        {
                            base.AddDuelAction(action);
                        }

                        Scenario.RepeatScenario(Duel);
                    }
                }
            }
        }

    }
}
