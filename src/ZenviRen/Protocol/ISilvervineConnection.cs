/*
 * Server calls named by category and method, either blocking through Send or callback-based
 * through SendAsync.
 */
using System;
namespace ZenviRen.Protocol
{
    /// <summary>
    /// サーバー接続API
    /// </summary>
    public interface ISilvervineConnection
    {
        /// <summary>
        /// 同期通信
        /// </summary>
        ResType Send<ReqType, ResType>(string category, string method, ReqType arg) where ResType : class;
        /// <summary>
        /// Replies go to callback and LogicError failures to errorCallback; ResType must be a
        /// class.
        /// </summary>
        void SendAsync<ReqType, ResType>(string category, string method, ReqType arg, Action<ResType> callback, Action<LogicError> errorCallback) where ResType : class;
    }
}
