using System;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// One category of server calls: each call is sent as category + method with its Arg, and its
    /// Ret or LogicError comes back to the callbacks.
    /// </summary>
    public abstract class RPCCategory
    {
        private readonly ISilvervineConnection connection;
        private readonly string category;

        protected RPCCategory(ISilvervineConnection connection, string category)
        {
            this.connection = connection;
            this.category = category;
        }

        protected void Call<ArgType, RetType>(string method, ArgType arg, Action<RetType> callback, Action<LogicError> errorCallback) where RetType : class
        {
            connection.SendAsync<ArgType, RetType>(category, method, arg, callback, errorCallback);
        }
    }
}
