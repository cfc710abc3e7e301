/*
 * Sends the Story category's calls: starting, finishing and cancelling a stage, using instant
 * tickets, AI practice, trial and infinity resets, and the infinity rankings. Stages are named by
 * a pair of strings, stageType and stageId. Every call goes through RPCCategory.Call with the
 * caller's callbacks.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class StoryCategory : RPCCategory
    {
        public StoryCategory(ISilvervineConnection connection) : base(connection, "Story")
        {
        }

        public void StartAsync(string stageType, string stageId, int deckIndex, Action<Story_Start.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Start", new Story_Start.Arg(stageType, stageId, deckIndex), callback, errorCallback);
        }

        /// <summary>
        /// star is a list of flags sent in the Arg next to the finish record, and the client does
        /// not check its length or contents.
        /// </summary>
        public void FinishAsync(string stageType, string stageId, DuelFinishRecord finishRecord, List<bool> star, Action<Story_Finish.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Finish", new Story_Finish.Arg(stageType, stageId, finishRecord, star), callback, errorCallback);
        }

        /// <summary>
        /// Cancel takes a stage type and a finish record but no stage id, unlike Start and Finish.
        /// </summary>
        public void CancelAsync(string stageType, DuelFinishRecord finishRecord, Action<Story_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new Story_Cancel.Arg(stageType, finishRecord), callback, errorCallback);
        }

        /// <summary>
        /// count is sent unchanged, so a zero or negative count is left for the server to accept or
        /// reject.
        /// </summary>
        public void UseInstantTicketAsync(string stageType, string stageId, int count, Action<Story_UseInstantTicket.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("UseInstantTicket", new Story_UseInstantTicket.Arg(stageType, stageId, count), callback, errorCallback);
        }

        public void StartAIPracticeAsync(int deckIndex, Action<Story_StartAIPractice.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("StartAIPractice", new Story_StartAIPractice.Arg(deckIndex), callback, errorCallback);
        }

        public void FinishAIPracticeAsync(Action<Story_FinishAIPractice.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishAIPractice", new Story_FinishAIPractice.Arg(), callback, errorCallback);
        }

        public void ResetTrialAsync(Action<Story_ResetTrial.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetTrial", new Story_ResetTrial.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// isUseTicket is passed as given, and this method does not check whether the user holds a
        /// ticket.
        /// </summary>
        public void ResetInfinityAsync(bool isUseTicket, Action<Story_ResetInfinity.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ResetInfinity", new Story_ResetInfinity.Arg(isUseTicket), callback, errorCallback);
        }

        public void ReadInfinityRankingAsync(Action<Story_ReadInfinityRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadInfinityRanking", new Story_ReadInfinityRanking.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// from is sent unchanged, as in the other top-ranking reads.
        /// </summary>
        public void ReadTopInfinityRankingAsync(int from, Action<Story_ReadTopInfinityRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadTopInfinityRanking", new Story_ReadTopInfinityRanking.Arg(from), callback, errorCallback);
        }
    }
}
