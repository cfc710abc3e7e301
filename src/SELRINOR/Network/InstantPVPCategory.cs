/*
 * Forwards the InstantPVP calls to the inherited Call. Each passes its call name, an Arg built
 * from its parameters in order, and both callbacks unchanged.
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class InstantPVPCategory : RPCCategory
    {
        public InstantPVPCategory(ISilvervineConnection connection) : base(connection, "InstantPVP")
        {
        }

        /// <summary>
        /// Wait is the only call here that takes a deck index, while Cancel and Confirm send empty
        /// Args.
        /// </summary>
        public void WaitAsync(int deckIndex, Action<InstantPVP_Wait.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Wait", new InstantPVP_Wait.Arg(deckIndex), callback, errorCallback);
        }

        public void CancelAsync(Action<InstantPVP_Cancel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Cancel", new InstantPVP_Cancel.Arg(), callback, errorCallback);
        }

        public void ConfirmAsync(Action<InstantPVP_Confirm.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Confirm", new InstantPVP_Confirm.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// FinishDuel sends just the finish record, with no result or challenge type as the
        /// Challenge category's FinishDuel does.
        /// </summary>
        public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<InstantPVP_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("FinishDuel", new InstantPVP_FinishDuel.Arg(finishRecord), callback, errorCallback);
        }
    }
}
