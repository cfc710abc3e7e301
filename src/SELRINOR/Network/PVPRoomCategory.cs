/*
 * Sends the PVPRoom category's in-duel calls through RPCCategory.Call: starting a player's turn by
 * number, and executing a named action whose data travels as a string.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class PVPRoomCategory : RPCCategory
    {
        public PVPRoomCategory(ISilvervineConnection connection) : base(connection, "PVPRoom")
        {
        }

        public void BeginPlayerTurnAsync(int turn, Action<PVPRoom_BeginPlayerTurn.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("BeginPlayerTurn", new PVPRoom_BeginPlayerTurn.Arg(turn), callback, errorCallback);
        }

        /// <summary>
        /// actionData is sent as an opaque string, and its format is not checked here.
        /// </summary>
        public void ExecuteActionAsync(string actionName, string actionData, Action<PVPRoom_ExecuteAction.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ExecuteAction", new PVPRoom_ExecuteAction.Arg(actionName, actionData), callback, errorCallback);
        }
    }
}
