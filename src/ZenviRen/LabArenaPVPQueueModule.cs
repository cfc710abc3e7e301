/*
 * Drives the lab arena matchmaking queue by forwarding the base queue's wait, confirm and cancel
 * steps to the lab arena server calls. The base class is given the contents deck editor state and
 * the LabArena duel type. On registration a history entry is pushed whose back action cancels the
 * queue.
 */
using System;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using ZenviRen.UI;
using SELRINOR.Network;
using static ZenviRen.Data.DB;
using Melvezo;
using EvtaRel.Duel;

namespace ZenviRen
{
    class LabArenaPVPQueueModule : QueueModuleBase
    {
        [Injection] RPCModule rpc;

        public LabArenaPVPQueueModule() : base(MVStateModule.State.ContentsDeckEditor, DuelType.LabArena)
        {
           
        }

        public override void OnRegistered()
        {
            var senderHistoryBack = new UIHistoryModule.PushHistory();
            senderHistoryBack.Name = "LabArena";
            senderHistoryBack.NameKey = "Text/UIHistory/UIHistoryData/Name/LabArena";
            senderHistoryBack.OnBack = SwitchToCancelState;
            senderHistoryBack.Dispatch(null);
        }

        //@override QueueModuleBase
        protected override void ProcessCancel(Action successCallback, Action<LogicError> failCallback)
        {
            UnityEngine.Debug.Log("LabArena Process Cancel");
            // successCallback runs only after the server answers; cancel failures go straight to
            // failCallback without logging.
            rpc.LabArena.CancelAsync((result) => 
			{
				UnityEngine.Debug.Log("LabArena Cancel");
				successCallback(); 
			},failCallback);
        }



        //@override QueueModuleBase
        protected override void ProcessWait(int deckIndex)
        {
            UnityEngine.Debug.Log("LabArena Process Wait");
            // deckIndex is not sent and the success reply is ignored; failures are only logged.
            rpc.LabArena.WaitAsync( (result) => 
            {
            }, (result) => 
            {
                Trace.Error("WaitAsync is Failed:" + result.msg);
            });
        }

        //@override QueueModuleBase
        protected override void ProcessConfirm()
        {
            UnityEngine.Debug.Log("LabArena Process Confirm");

            // As with waiting, nothing happens on success and failures are only logged.
            rpc.LabArena.ConfirmAsync((result) => 
            {
            }, (result) => 
            {
                Trace.Error("ConfirmAsync is Failed:" + result.msg);
            });
        }

    }
}
