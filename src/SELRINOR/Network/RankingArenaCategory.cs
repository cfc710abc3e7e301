/*
 * Sends the RankingArena category's calls through RPCCategory.Call: season info, records,
 * rankings, matchmaking (Wait, Cancel, Confirm) and the duel result. The method names repeat those
 * of LabArenaCategory. The category string set in the constructor makes them separate server
 * calls, and the Ret types are the RankingArena ones.
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class RankingArenaCategory : RPCCategory
    {
        public RankingArenaCategory(ISilvervineConnection connection) : base(connection, "RankingArena")
        {
        }

        public void ReadSeasonInfoAsync(Action<RankingArena_ReadSeasonInfo.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonInfo", new RankingArena_ReadSeasonInfo.Arg(), callback, errorCallback);
        }

        public void ReadSeasonRecordAsync(Action<RankingArena_ReadSeasonRecord.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadSeasonRecord", new RankingArena_ReadSeasonRecord.Arg(), callback, errorCallback);
        }

        public void ReadRankingAsync(Action<RankingArena_ReadRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadRanking", new RankingArena_ReadRanking.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// from reaches the Arg as is, and any limit on it is the server's.
        /// </summary>
        public void ReadTopRankingAsync(int from, Action<RankingArena_ReadTopRanking.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadTopRanking", new RankingArena_ReadTopRanking.Arg(from), callback, errorCallback);
        }


        /// <summary>
        /// deckIndex is sent unchanged, with no check against the user's Deck table before the
        /// call.
        /// </summary>
        public void WaitAsync(int deckIndex, Action<RankingArena_Wait.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Wait", new RankingArena_Wait.Arg(deckIndex), callback, errorCallback);
        }

        public void CancelAsync(Action<RankingArena_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new RankingArena_Cancel.Arg(), callback, errorCallback);
        }

        public void ConfirmAsync(Action<RankingArena_Confirm.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Confirm", new RankingArena_Confirm.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// The finish record is handed to the Arg without inspection; it is the same
        /// DuelFinishRecord type that LabArenaCategory and RankingPVPCategory send.
        /// </summary>
        public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<RankingArena_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new RankingArena_FinishDuel.Arg(finishRecord), callback, errorCallback);
        }
    }
}
