/*
 * Forwards the EventStage calls to the inherited Call. Each passes its call name, an Arg built
 * from its parameters in order, and both callbacks unchanged.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class EventStageCategory : RPCCategory
    {
        public EventStageCategory(ISilvervineConnection connection) : base(connection, "EventStage")
        {
        }

        public void StartAsync(string eventStageId, int deckIndex, bool isUsingEntranceTicket, Action<EventStage_Start.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Start", new EventStage_Start.Arg(eventStageId, deckIndex, isUsingEntranceTicket), callback, errorCallback);
        }

        /// <summary>
        /// Finish sends the stage id, the duel's finish record and a list of star flags, whereas
        /// Cancel sends only a finish record, with no stage id.
        /// </summary>
        public void FinishAsync(string eventStageId, DuelFinishRecord finishRecord, List<bool> stars, Action<EventStage_Finish.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Finish", new EventStage_Finish.Arg(eventStageId, finishRecord, stars), callback, errorCallback);
        }

        public void CancelAsync(DuelFinishRecord finishRecord, Action<EventStage_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new EventStage_Cancel.Arg(finishRecord), callback, errorCallback);
        }
    }
}
