/*
 * Replays a recorded list of ObserveAction entries into the duel instead of taking player input.
 * SetDuel supplies the list, and StartDuel arms playback so the first entry runs on the next
 * Update. Each Update that reaches processTime applies one entry's executions in presentation
 * batches, then schedules the next entry after the same gap the recording had. AddDuelAction does
 * nothing, so only the recording drives the duel, and giving up or finishing switches to the main
 * menu state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;

namespace ZenviRen
{
    class ObserverDuelModule : DuelModule
    {
        private bool isOnProcess;
        private int actionIndex;
        private DateTime processTime;
        private List<ObserveAction> actions;

        public bool IsObserveModeShowHand;

        public ObserverDuelModule()
        {
        }

        public void SetDuel(List<ObserveAction> actions, bool isObserveModeShowHand)
        {
            this.actions = actions;
            this.IsObserveModeShowHand = isObserveModeShowHand;
        }

        public override void Update()
        {
            if (isOnProcess)
            {
                if (processTime <= DateTime.Now)
                {
                    // Executions are split so that each PresentationTriggerExecution after the
                    // first starts a new batch, while anything before the first trigger joins the
                    // first batch. Example: A, T1, B, T2, C gives [A, T1, B] and [T2, C]; with no
                    // trigger at all, everything forms one batch.
                    List<List<IExecution>> batches = new List<List<IExecution>>();
                    var batch = new List<IExecution>();
                    var duringPresentation = false;
                    foreach (var execution in actions[actionIndex].Executions)
                    {
                        if (execution is PresentationTriggerExecution)
                        {
                            if (duringPresentation)
                            {
                                batches.Add(batch);
                                batch = new List<IExecution>();
                            }
                            else
                            {
                                duringPresentation = true;
                            }
                        }

                        batch.Add(execution);
                    }
                    batches.Add(batch);

                    foreach (var duelActions in batches)
                    {
                        ProcessBatch(duelActions);
                    }

                    ++actionIndex;
                    if (actionIndex >= actions.Count)
                    {
                        isOnProcess = false;
                    }
                    else
                    {
                        // The delay is the recorded gap between this entry and the previous one,
                        // measured from now. Entries stamped 3 seconds apart therefore play about
                        // 3 seconds apart.
                        var delta = (actions[actionIndex].DateTime - actions[actionIndex - 1].DateTime);
                        processTime = DateTime.Now + delta;
                    }
                }
            }
        }

        /// <summary>
        /// Applies every execution of the batch to the duel first, and only then hands the whole
        /// batch to the presentation interpreter, if one is found.
        /// </summary>
        void ProcessBatch(List<IExecution> batch)
        {
            foreach (var x in batch)
            {
                DuelProcessor.ProcessDuelExecution(Duel, x);
            }

            {
                PresentationInterpreter presentationinterpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();

                if (presentationinterpreter != null)
                {
                    presentationinterpreter.AddPresentation(batch);
                }
            }
        }

        public override void StartDuel()
        {
            isOnProcess = true;
            actionIndex = 0;
            processTime = DateTime.MinValue;
            InitializeDrawMyHand();
        }

        public override void GiveUpDuel()
        {
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            // Neither callback is invoked and the result is ignored.
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        public override void AddDuelAction(IDuelAction action)
        {
        }
    }
}
