/*
 * Turns a tab request into a FriendList message. RequestFriendList records the tab as currentType,
 * then either fetches recommended names and their user caches, or syncs caches and pulls the
 * friend, received or sent list; SendList dispatches the rows only if that tab is still current.
 * Row actions call FriendModule, and on success OnChanged or the send handler dispatch
 * RefreshList, which asks again for currentType, so the shown tab is rebuilt from fresh data.
 * Every failure path only logs through OnFail.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using ZenviRen.Protocol;
using ZenviRen.UI.Friend;

namespace ZenviRen
{
    /// <summary>
    /// The friend popups' side of FriendModule: builds the list of the tab asked for (friends,
    /// requests received and sent, recommended users) from freshly synced data, and runs the
    /// rows' requests, showing the list again once the server took them.
    /// </summary>
    public partial class FriendUIModule : Module
    {
        /// <summary>
        /// How many recommended names are asked of FriendModule for the Recommend tab.
        /// </summary>
        const int RECOMMEND_COUNT = 10;

        #region Messages
        public class RequestFriendList : MessageBase
        {
            public FriendListType FriendListType;
        }

        public class FriendList : MessageBase
        {
            public FriendListType CurrentType;
            public List<FriendScrollData> FriendScrollDataList;
        }

        /// <summary>
        /// Shows the current tab's list again.
        /// </summary>
        public class RefreshList : MessageBase
        {
        }

        public class UpdateFriendReddotIndicaotr : MessageBase
        {
        }

        public class SendFriendRequest : MessageBase
        {
            public string FriendName;
        }

        public class SendFriendRequestComplete : MessageBase
        {
        }

        public class AcceptFriendRequest : MessageBase
        {
            public string FriendName;
        }

        public class RejectFriendRequest : MessageBase
        {
            public string FriendName;
        }

        public class CancelFriendRequest : MessageBase
        {
            public string FriendName;
        }

        public class DeleteFriendRequest : MessageBase
        {
            public string FriendName;
        }

        public class RequestSearchFriend : MessageBase
        {
            public string FriendName;
        }

        public class FindedFriendList : MessageBase
        {
            public List<UserCacheItem> UserCacheList;
        }

        public class FriendDuelRequest : MessageBase
        {
            public long UserID;
        }

        public class AiDuelRequest : MessageBase
        {
            public int stageId;
        }
        #endregion

        [Injection]
        private FriendModule friendModule;

        /// <summary>
        /// The tab last asked for; SendList compares each finished fetch against it.
        /// </summary>
        private FriendListType currentType;

        [Handler]
        private void OnHandle(RequestFriendList msg)
        {
            currentType = msg.FriendListType;
            // The tab is copied so each callback below tests the tab it was started for, not
            // whatever currentType holds when the reply arrives.
            var type = currentType;

            // Recommended users need no FriendSync: the names come from FriendModule and only
            // their user caches are read.
            if (type == FriendListType.Recommend)
            {
                friendModule.PullRecommendFriendList(RECOMMEND_COUNT, names =>
                {
                    ReadUserCaches(names, caches => SendList(type, caches.Select(x => CreateData(type, x, null))));
                });
                return;
            }

            friendModule.FriendSync(caches =>
            {
                // Only the Friend tab waits for a second call, for online state.
                if (type == FriendListType.Friend)
                {
                    friendModule.GetOnlineFriendListAsync(onlineList =>
                    {
                        // Friends whose userId has no synced cache entry are left out, so the
                        // caches lookup on the next line only sees known keys.
                        var friends = friendModule.PullFriendList().Where(x => caches.ContainsKey(x.userId));
                        // List.Find gives null when a friend is not in the online list, so such a
                        // row has no OnlineFriend.
                        SendList(type, friends.Select(x => CreateData(type, caches[x.userId], onlineList.Find(y => y.userId == x.userId))));
                    }, OnFail);
                    return;
                }

                // Any tab other than Received that reaches here, such as Sent, shows the sent
                // requests.
                var requests = type == FriendListType.Received ? friendModule.PullFriendRequestList() : friendModule.PullSendRequestList();
                SendList(type, requests.Where(x => caches.ContainsKey(x.userId)).Select(x => CreateData(type, caches[x.userId], null)));
                // The red dot update follows only the request tabs; the Friend and Recommend paths
                // skip it.
                new UpdateFriendReddotIndicaotr().Dispatch();
            }, OnFail);
        }

        [Handler]
        private void OnHandle(RefreshList msg)
        {
            // Goes back through the full fetch of the current tab rather than editing the shown
            // rows.
            new RequestFriendList { FriendListType = currentType }.Dispatch();
        }

        [Handler]
        private void OnHandle(SendFriendRequest msg)
        {
            // The flag passed to the success callback is not checked; the list is refreshed either
            // way.
            friendModule.SendFriendRequest(msg.FriendName, success =>
            {
                new SendFriendRequestComplete().Dispatch();
                new RefreshList().Dispatch();
            }, OnFail);
        }

        [Handler]
        private void OnHandle(AcceptFriendRequest msg)
        {
            // Accept, reject, cancel and delete share OnChanged, which rebuilds the current tab
            // and the red dot.
            friendModule.AcceptFriendRequest(msg.FriendName, OnChanged, OnFail);
        }

        [Handler]
        private void OnHandle(RejectFriendRequest msg)
        {
            friendModule.RejectFriendRequest(msg.FriendName, OnChanged, OnFail);
        }

        [Handler]
        private void OnHandle(CancelFriendRequest msg)
        {
            friendModule.CancelFriendRequest(msg.FriendName, OnChanged, OnFail);
        }

        [Handler]
        private void OnHandle(DeleteFriendRequest msg)
        {
            friendModule.DeleteFriend(msg.FriendName, OnChanged, OnFail);
        }

        [Handler]
        private void OnHandle(RequestSearchFriend msg)
        {
            // Searching reads the user cache of the one typed name; no tab state is touched, so
            // SendList's check does not apply.
            ReadUserCaches(new List<string> { msg.FriendName }, caches =>
            {
                new FindedFriendList { UserCacheList = caches }.Dispatch();
            });
        }

        private void ReadUserCaches(List<string> names, System.Action<List<UserCacheItem>> callback)
        {
            // On an RPC error the callback never runs, so no list or search result is dispatched,
            // only a log line.
            GameSystem.FindModule<SELRINOR.Network.RPCModule>().Friend.ReadUserCachesAsync(names, result => callback(result.userCaches), error => OnFail(error.msg));
        }

        private void OnChanged(bool success)
        {
            new RefreshList().Dispatch();
            new UpdateFriendReddotIndicaotr().Dispatch();
        }

        private void SendList(FriendListType type, IEnumerable<FriendScrollData> list)
        {
            // A list that comes after the player went to another tab is not shown.
            if (type != currentType)
                return;

            // ToList runs the deferred Select and Where queries here, after the tab check.
            new FriendList { CurrentType = type, FriendScrollDataList = list.ToList() }.Dispatch();
        }

        private static FriendScrollData CreateData(FriendListType type, UserCacheItem cache, OnlineFriend online)
        {
            return new FriendScrollData
            {
                FriendTab = type,
                UserCache = cache,
                OnlineFriend = online,
                FriendType = FriendType.User,
            };
        }

        private void OnFail(string msg)
        {
            Trace.Error("Friend is Failed:" + msg);
        }
    }
}
