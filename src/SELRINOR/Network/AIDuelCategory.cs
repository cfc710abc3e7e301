/*
 * Wraps the AIDuel calls. Each method builds its call's Arg from its own parameters, in the same
 * order, and passes it to the inherited Call with the call name and both callbacks.
 */
using System;
using EvtaRel;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class AIDuelCategory : RPCCategory
    {
        /// <summary>
        /// The category string matches the AIDuel_ prefix of the Arg and Ret types.
        /// </summary>
        public AIDuelCategory(ISilvervineConnection connection) : base(connection, "AIDuel")
        {
        }

        public void StartAsync(int deckIndex, LeaderName aiLeaderName, string aiDeckString, Action<AIDuel_Start.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Start", new AIDuel_Start.Arg(deckIndex, aiLeaderName, aiDeckString), callback, errorCallback);
        }

        public void FinishAsync(Action<AIDuel_Finish.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("Finish", new AIDuel_Finish.Arg(), callback, errorCallback);
        }
    }
}
