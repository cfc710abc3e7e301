/*
 * Forwards the Friend calls to the inherited Call. Each passes its call name, an Arg built from
 * its parameters in order, and both callbacks unchanged. Most calls name the other user by a name
 * string, while SyncFriend and GetOnlineFriendList take no input.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    public class FriendCategory : RPCCategory
    {
        public FriendCategory(ISilvervineConnection connection) : base(connection, "Friend")
        {
        }

        /// <summary>
        /// RequestCandidates asks for count candidates, and count is not checked here, so zero or
        /// negative values reach the Arg as given.
        /// </summary>
        public void RequestCandidatesAsync(int count, Action<Friend_RequestCandidates.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("RequestCandidates", new Friend_RequestCandidates.Arg(count), callback, errorCallback);
        }

        /// <summary>
        /// InviteFriend, AcceptFriend, CancelInviteFriend, RejectFriend and DeleteFriend share one
        /// shape: a friend name string goes in, and only the call name tells them apart.
        /// </summary>
        public void InviteFriendAsync(string friendName, Action<Friend_InviteFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("InviteFriend", new Friend_InviteFriend.Arg(friendName), callback, errorCallback);
        }

        public void AcceptFriendAsync(string friendName, Action<Friend_AcceptFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("AcceptFriend", new Friend_AcceptFriend.Arg(friendName), callback, errorCallback);
        }

        public void CancelInviteFriendAsync(string friendName, Action<Friend_CancelInviteFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("CancelInviteFriend", new Friend_CancelInviteFriend.Arg(friendName), callback, errorCallback);
        }

        public void RejectFriendAsync(string friendName, Action<Friend_RejectFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("RejectFriend", new Friend_RejectFriend.Arg(friendName), callback, errorCallback);
        }

        public void DeleteFriendAsync(string friendName, Action<Friend_DeleteFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("DeleteFriend", new Friend_DeleteFriend.Arg(friendName), callback, errorCallback);
        }

        /// <summary>
        /// SyncFriend and GetOnlineFriendList build empty Args.
        /// </summary>
        public void SyncFriendAsync(Action<Friend_SyncFriend.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("SyncFriend", new Friend_SyncFriend.Arg(), callback, errorCallback);
        }

        public void GetOnlineFriendListAsync(Action<Friend_GetOnlineFriendList.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("GetOnlineFriendList", new Friend_GetOnlineFriendList.Arg(), callback, errorCallback);
        }

        /// <summary>
        /// ReadUserCaches takes several user names in one list, so one call covers many users.
        /// </summary>
        public void ReadUserCachesAsync(List<string> userNames, Action<Friend_ReadUserCaches.Ret> callback, Action<LogicError> errorCallback)
        {
            Call("ReadUserCaches", new Friend_ReadUserCaches.Arg(userNames), callback, errorCallback);
        }
    }
}
