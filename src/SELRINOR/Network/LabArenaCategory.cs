/*
 * Wraps the LabArena server category: each public method builds that call's Arg from its
 * parameters and hands it to RPCCategory.Call, along with the method name as a string and both
 * callbacks. RPCCategory.Call then sends the category, method and Arg through the connection.
 * Nothing is returned or stored here, so a caller learns the outcome only through callback (the
 * Ret) or errorCallback (a LogicError).
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class LabArenaCategory : RPCCategory
    {
        /// <summary>
        /// The string passed to the base becomes the category half of every call this class sends,
        /// so it must match the server's category name exactly.
        /// </summary>
        public LabArenaCategory(ISilvervineConnection connection) : base(connection, "LabArena")
        {
        }

        public void ReadSeasonInfoAsync(Action<LabArena_ReadSeasonInfo.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonInfo", new LabArena_ReadSeasonInfo.Arg(), callback, errorCallback);
        }

        public void ReadSeasonRecordAsync(Action<LabArena_ReadSeasonRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonRecord", new LabArena_ReadSeasonRecord.Arg(), callback, errorCallback);
        }

        public void ReadRankingAsync(Action<LabArena_ReadRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadRanking", new LabArena_ReadRanking.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// from is put into the Arg unchanged; the client does no range check, so a negative or too
        /// large value is left to the server.
        /// </summary>
        public void ReadTopRankingAsync(int from, Action<LabArena_ReadTopRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadTopRanking", new LabArena_ReadTopRanking.Arg(from), callback, errorCallback);
        }

        public void ReadRewardInfoAsync(Action<LabArena_ReadRewardInfo.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadRewardInfo", new LabArena_ReadRewardInfo.Arg(), callback, errorCallback);
        }

        public void ReceiveRewardAsync(Action<LabArena_ReceiveReward.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReceiveReward", new LabArena_ReceiveReward.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// Unlike the Wait calls of RankingArenaCategory and RankingPVPCategory, this one sends no
        /// deck index; its Arg is built empty.
        /// </summary>
        public void WaitAsync(Action<LabArena_Wait.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Wait", new LabArena_Wait.Arg(), callback, errorCallback);
        }

        public void CancelAsync(Action<LabArena_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new LabArena_Cancel.Arg(), callback, errorCallback);
        }

        public void ConfirmAsync(Action<LabArena_Confirm.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Confirm", new LabArena_Confirm.Arg(), callback, errorCallback);
        }

        public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<LabArena_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new LabArena_FinishDuel.Arg(finishRecord), callback, errorCallback);
        }
    }
}
