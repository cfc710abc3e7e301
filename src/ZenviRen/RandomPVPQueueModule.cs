/*
 * Random PVP matchmaking through the server's InstantPVP calls. Registering pushes a history entry
 * whose back action is the base class's cancel, and the base class calls wait, confirm and cancel
 * as matching goes on. Wait and confirm failures are only logged.
 */
using System;
using EvtaRel.Duel;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace ZenviRen
{
    /// <summary>
    /// Matchmaking of random PVP (the server's "InstantPVP"); going back returns to the battle
    /// menu.
    /// </summary>
    class RandomPVPQueueModule : QueueModuleBase
    {
        [Injection] RPCModule rpc;

        public RandomPVPQueueModule() : base(MVStateModule.State.Battle, DuelType.RandomPVP)
        {
        }

        public override void OnRegistered()
        {
            var senderHistoryBack = new UIHistoryModule.PushHistory();
            senderHistoryBack.Name = "RandomPVP";
            senderHistoryBack.NameKey = "Text/UIHistory/UIHistoryData/Name/RandomPVP";
            // By the time the history runs this, the base class's early PopHistory handler has set
            // historyPopped, so the cancel goes to the server rather than popping again.
            senderHistoryBack.OnBack = SwitchToCancelState;
            senderHistoryBack.Dispatch();
        }

        protected override void ProcessCancel(Action successCallback, Action<LogicError> failCallback)
        {
            // The result is ignored; successCallback switches back to the battle menu.
            rpc.InstantPVP.CancelAsync(result => successCallback(), failCallback);
        }

        protected override void ProcessWait(int deckIndex)
        {
            rpc.InstantPVP.WaitAsync(deckIndex, result => { }, result => Trace.Error("WaitAsync is Failed:" + result.msg));
        }

        protected override void ProcessConfirm()
        {
            rpc.InstantPVP.ConfirmAsync(result => { }, result => Trace.Error("ConfirmAsync is Failed:" + result.msg));
        }
    }
}
