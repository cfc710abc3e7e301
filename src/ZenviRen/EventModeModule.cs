using System;
using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;

namespace ZenviRen
{
    /// <summary>
    /// Wraps the event stage RPCs. Callbacks run when the server replies; a failure calls fail and
    /// is logged.
    /// </summary>
    public class EventModeModule : Module
    {
        [Injection]
        RPCModule rpc;

        /// <summary>
        /// With isUsingEntranceTicket the play is bought with the stage's entrance ticket.
        /// </summary>
        public void Start(int stageId, int deckIndex, bool isUsingEntranceTicket, Action success, Action fail)
        {
            rpc.EventStage.StartAsync(stageId.ToString(), deckIndex, isUsingEntranceTicket,
                result => success(),
                result =>
                {
                    fail();
                    Trace.Error("EventStage.StartAsync is Failed:" + result.msg);
                });
        }

        public void Finish(int stageId, DuelFinishRecord finishRecord, List<bool> stars, Action success, Action fail)
        {
            rpc.EventStage.FinishAsync(stageId.ToString(), finishRecord, stars,
                result => success(),
                result =>
                {
                    fail();
                    Trace.Error("EventStage.FinishAsync is Failed:" + result.msg);
                });
        }

        public void Cancel(DuelFinishRecord finishRecord, Action success, Action fail)
        {
            rpc.EventStage.CancelAsync(finishRecord,
                result => success(),
                result =>
                {
                    fail();
                    Trace.Error("EventStage.CancelAsync is Failed:" + result.msg);
                });
        }
    }
}
