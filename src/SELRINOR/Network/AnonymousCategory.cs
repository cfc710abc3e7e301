/*
 * Forwards the three Anonymous calls to the inherited Call. Each passes its call name, an Arg made
 * from its one string parameter, and both callbacks unchanged.
 */
using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The calls a session makes before it logs in.
    /// </summary>
    public class AnonymousCategory : RPCCategory
    {
        public AnonymousCategory(ISilvervineConnection connection) : base(connection, "Anonymous")
        {
        }

        public void NewUserAsync(string name, Action<Anonymous_NewUser.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("NewUser", new Anonymous_NewUser.Arg(name), callback, errorCallback);
        }

        /// <summary>
        /// IsAvailableName and NewUser send the same single name argument under different call
        /// names.
        /// </summary>
        public void IsAvailableNameAsync(string name, Action<Anonymous_IsAvailableName.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("IsAvailableName", new Anonymous_IsAvailableName.Arg(name), callback, errorCallback);
        }

        /// <summary>
        /// LoginSession sends the token string as given, and nothing here checks it for null or
        /// empty.
        /// </summary>
        public void LoginSessionAsync(string token, Action<Anonymous_LoginSession.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("LoginSession", new Anonymous_LoginSession.Arg(token), callback, errorCallback);
        }
    }
}
