/*
 * Sends the RankingPVP category's matchmaking calls (Wait with a deck index, Cancel, Confirm) and
 * its duel result through RPCCategory.Call. Unlike RankingArenaCategory, it has no season or
 * ranking reads.
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class RankingPVPCategory : RPCCategory
    {
        public RankingPVPCategory(ISilvervineConnection connection) : base(connection, "RankingPVP")
        {
        }

        public void WaitAsync(int deckIndex, Action<RankingPVP_Wait.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Wait", new RankingPVP_Wait.Arg(deckIndex), callback, errorCallback);
        }

        public void CancelAsync(Action<RankingPVP_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new RankingPVP_Cancel.Arg(), callback, errorCallback);
        }

        public void ConfirmAsync(Action<RankingPVP_Confirm.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Confirm", new RankingPVP_Confirm.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// As in the arena categories, the DuelFinishRecord goes into the Arg unchanged, and the
        /// server's answer reaches only callback or errorCallback.
        /// </summary>
        public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<RankingPVP_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new RankingPVP_FinishDuel.Arg(finishRecord), callback, errorCallback);
        }
    }
}
