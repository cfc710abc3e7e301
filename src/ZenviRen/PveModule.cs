/*
 * Runs one player or script action through the duel engine for PvE modes and forwards the
 * resulting executions to the presentation interpreter in chunks. The static AddDuelAction applies
 * the action and splits its executions at presentation triggers. It then keeps processing
 * triggered executions until a round yields none or the duel ends, logging everything to
 * ObserveDataModule when SaveObserveData is set. The instance AddDuelAction ignores actions once
 * the duel has ended and passes the registered PresentationInterpreter.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using static Melvezo.GameSystem;

namespace ZenviRen
{
    abstract class PveModule : DuelModule
    {
        protected PveModule()
        {
        }

        public static void AddDuelAction(IDuelAction action, Duel duel, IPresentationInterpreter interpreter)
        {
            bool isSaveObserveData = Config.GetBool("SaveObserveData", false);
            if (isSaveObserveData)
            {
                ObserveDataModule observeDataModule = FindModule<ObserveDataModule>();
                observeDataModule.AddAction(action);
            }

            // Every execution is applied to the duel before any of them is presented, so the
            // chunks below show state that is already updated.
            var executionList = DuelProcessor.ProcessAction(duel, action);
            foreach (var execution in executionList)
            {
                if (isSaveObserveData)
                {
                    ObserveDataModule observeDataModule = FindModule<ObserveDataModule>();
                    observeDataModule.AddExecution(execution);
                }

                DuelProcessor.ProcessDuelExecution(duel, execution);
            }

            // Each pass cuts the list from the start up to, but not including, the second
            // PresentationTriggerExecution, or to the end when there is no second one. Example: A,
            // T1, B, T2, C yields [A, T1, B], then [T2, C]. A list without any trigger is left as
            // is and carried into the trigger loop below.
            while (executionList.Count > 0)
            {
                int? duelLogicIndex = null;
                for (int i = 0; i < executionList.Count; i++)
                {
                    if (executionList[i] is PresentationTriggerExecution)
                    {
                        if (duelLogicIndex != null)
                        {
                            break;
                        }

                        duelLogicIndex = i;
                    }

                    if (duelLogicIndex != null)
                    {
                        duelLogicIndex = duelLogicIndex + 1;
                    }
                }


                if (duelLogicIndex != null)
                {
                    var duelLogics = executionList.GetRange(0, duelLogicIndex.Value);
                    interpreter?.AddPresentation(duelLogics);
                    executionList.RemoveRange(0, duelLogicIndex.Value);
                }
                else
                {
                    break;
                }
            }

            List<IExecution> triggerDuelLogicList;
            do
            {
                var hasPresentation = false;

                triggerDuelLogicList = TriggerProcessor.ProcessTrigger(duel);
                foreach (var x in triggerDuelLogicList)
                {
                    if (isSaveObserveData)
                    {
                        ObserveDataModule observeDataModule = FindModule<ObserveDataModule>();
                        observeDataModule.AddExecution(x);
                    }

                    executionList.Add(x);
                    DuelProcessor.ProcessDuelExecution(duel, x);

                    if (x is PresentationTriggerExecution)
                    {
                        hasPresentation = true;
                    }
                }

                // A round's executions join the pending list, and the list is sent only when that
                // round produced a presentation trigger. Trigger-less executions therefore wait
                // and ride along with the next presented round or the final flush.
                if (interpreter != null)
                {
                    if (executionList.Any())
                    {
                        if (hasPresentation)
                        {
                            interpreter.AddPresentation(executionList);
                            executionList.Clear();
                        }
                    }
                }
            } while (triggerDuelLogicList.Count > 0 && !duel.IsDuelEnd);

            if (interpreter != null)
            {
                if (executionList.Any())
                {
                    interpreter.AddPresentation(executionList);
                }
            }

            // Once the chain settles during the local player's own main phase, the main scene is
            // told to refresh.
            if (duel.Phase == Phase.MainPhase && duel.MyPlayerNo == duel.TurnSide)
            {
                var message = new DuelSceneMainModule.UpdateAfterUseCardMessage();

                message.PlayerNo = duel.TurnSide;
                message.Dispatch();
            }
        }

        public override void AddDuelAction(IDuelAction action)
        {
            if (Duel.IsDuelEnd)
            {
                return;
            }

            PresentationInterpreter presentationinterpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();

            AddDuelAction(action, Duel, presentationinterpreter);
        }

        public override void GiveUpDuel()
        {
            var giveUpDuelAction = new DuelActionGiveUpDuel(Duel.MyPlayerNo);
            // Goes through the virtual AddDuelAction, so a derived override such as the scenario
            // module's also runs for the give-up.
            AddDuelAction(giveUpDuelAction);
        }
    }
}
