using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Melvezo;
using Newtonsoft.Json;
using SELRINOR.Network;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// Duels whose state the server's room holds: each action goes to the room, which runs it on
    /// its duel. The executions it made come back, for our actions in the reply, for the
    /// opponent's in Duel inbox messages; they are applied to the local copy and shown. One action
    /// is sent at a time; the others wait their turn.
    /// </summary>
    abstract class PvpModule : DuelModule
    {
        /// <summary>
        /// The executions that came from the room have been applied and handed to the
        /// presentation.
        /// </summary>
        public class OnNewExecuitionDone : MessageBase { }

        private readonly Queue<IDuelAction> pendingActions = new Queue<IDuelAction>();
        private bool isSending;

        public override void AddDuelAction(IDuelAction action)
        {
            if (Duel.IsDuelEnd)
            {
                return;
            }

            pendingActions.Enqueue(action);
            SendNextAction();
        }

        /// <summary>
        /// Drops the actions still waiting to be sent, then sends this one.
        /// </summary>
        public void AddDuelActionAndIgnoreOtherAction(IDuelAction action)
        {
            pendingActions.Clear();
            AddDuelAction(action);
        }

        public override void GiveUpDuel()
        {
            AddDuelAction(new DuelActionGiveUpDuel(Duel.MyPlayerNo));
        }

        private void SendNextAction()
        {
            if (isSending || pendingActions.Count == 0)
            {
                return;
            }

            isSending = true;
            var action = pendingActions.Dequeue();
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.PVPRoom.ExecuteActionAsync(action.GetType().Name, JsonConvert.SerializeObject(action, EvtaRel.Duel.Duel.SerializerSettings),
                ret =>
                {
                    isSending = false;
                    ProcessExecution(ret.executions);
                    SendNextAction();
                },
                error =>
                {
                    isSending = false;
                    Trace.Error("ExecuteAction is Failed: " + error.msg);
                    SendNextAction();
                });
        }

        [Handler]
        private void OnHandle(InboxMessageReceived msg)
        {
            if (msg.Message.type != InboxType.Duel)
            {
                return;
            }

            ProcessExecution(JsonConvert.DeserializeObject<List<DuelExecutionItem>>(msg.Message.message));
        }

        /// <summary>
        /// Applies the room's executions to the local duel, in order, and shows them.
        /// </summary>
        protected virtual void ProcessExecution(List<DuelExecutionItem> executions)
        {
            var executionList = new List<IExecution>();
            foreach (var item in executions)
            {
                var execution = ExecutionFactory.Create(item.name, item.data);
                DuelProcessor.ProcessDuelExecution(Duel, execution);
                executionList.Add(execution);
            }

            var interpreter = GameSystem.ModuleManager.Find<PresentationInterpreter>();
            if (interpreter != null && executionList.Count > 0)
            {
                interpreter.AddPresentation(executionList);
            }
        }
    }
}
