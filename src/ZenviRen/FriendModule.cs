/*
 * Wraps the friend features: lists are read from the cached user data in the injected
 * ServerDataModule, while each change or sync goes through a RPCModule.Friend call whose success
 * and failure lambdas forward to the caller's callbacks. Received and sent requests share one
 * table and are told apart by a status string. Incoming friend notifications trigger a friend sync
 * followed by a RefreshList dispatch, and HasFriendRequestQuery is answered from the
 * received-request list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using ZenviRen.Protocol;
using ZenviRen.UI.Friend;
using ZenviRen.ReddotIndicator;
using static ZenviRen.Protocol.Friend_InviteFriend;

namespace ZenviRen
{
	/// <summary>
	/// Answered by FriendModule's handler; HasFriendRequest is true when at least one received
	/// request exists.
	/// </summary>
	public class HasFriendRequestQuery : QueryBase
	{
		[QueryReply]
		public bool HasFriendRequest;
	}

	internal class FriendModule : Melvezo.Module
	{
		[Injection]
		private ServerDataModule serverData;
		/// <summary>
		/// Status values in FriendRequestRow.status: PullSendRequestList filters on "I" and
		/// PullFriendRequestList on "i"; the == comparison is case-sensitive, so the two sets never
		/// mix.
		/// </summary>
		private readonly string invite = "I";
		private readonly string invited = "i";

		public IEnumerable<FriendRow> PullFriendList()
		{
			return serverData.User.Friend.ReadAll();
		}

		/// <summary>
		/// The failure lambda is empty, so on an RPC error successCallback is never called and the
		/// caller gets no signal.
		/// </summary>
		public void PullRecommendFriendList(int recommendCount, Action<List<string>> successCallback)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.RequestCandidatesAsync(recommendCount,
				result =>
				{
					successCallback(result.candidateUserNames);
				},
				result =>
				{
				}
			);
		}

		public IEnumerable<FriendRequestRow> PullFriendRequestList()
		{
			return ReadFriendRequest(invited);
		}

		public IEnumerable<FriendRequestRow> PullSendRequestList()
		{
			return ReadFriendRequest(invite);
		}

		/// <summary>
		/// Filters the whole request table by exact status; the LINQ Where is deferred, so the
		/// cached rows are read again each time the result is enumerated.
		/// </summary>
		public IEnumerable<FriendRequestRow> ReadFriendRequest(string status)
		{
			return serverData.User.FriendRequest.ReadAll().Where(x => x.status == status);
		}

		/// <summary>
		/// Success always reports true and failure passes the server text from result.msg; the
		/// accept, cancel, reject and delete methods below follow the same pattern with their own
		/// RPC.
		/// </summary>
		public void SendFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallBack)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.InviteFriendAsync(friendName,
				result =>
				{
                    successCallback(true);
				},
				result =>
				{
                    failCallBack(result.msg);
				});
		}

		public void AcceptFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallback)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.AcceptFriendAsync(friendName,
				result =>
				{
					successCallback(true);
				},
				result =>
				{
					failCallback(result.msg);
				});
		}

		public void CancelFriendRequest(string friendName, Action<bool> sucessCallback, Action<string> failCallback)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.CancelInviteFriendAsync(friendName,
				result =>
				{
                    sucessCallback(true);
				},
				result =>
				{
                    failCallback(result.msg);
				});
		}

        public void RejectFriendRequest(string friendName, Action<bool> successCallback, Action<string> failCallback)
        {
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.RejectFriendAsync(friendName, 
				result =>
				{
					successCallback(true);
				},
				result =>
				{
					failCallback(result.msg);
				});
        }

		public void DeleteFriend(string friendName, Action<bool> successCallback, Action<string> failCallback)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.DeleteFriendAsync(friendName, result => {
				successCallback(true);
			},				result => {
				failCallback(result.msg);
			});
		}

        public void FriendSync(Action<Dictionary<long,UserCacheItem>> success, Action<string> fail)
        {
            var rpcModlue = GameSystem.FindModule<RPCModule>();
            rpcModlue.Friend.SyncFriendAsync(result =>
                {
                    success(result.userCaches);
				},
                err =>
                {
                    fail(err.msg);
                });

        }

		public void GetOnlineFriendListAsync(Action<List<OnlineFriend>> success, Action<string> fail)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.GetOnlineFriendListAsync(
				result =>
				{
					success(result.statusList);
				},
				err =>
				{
					fail(err.msg);
				});
		}

		#region 핸들러
		/// <summary>
		/// The RefreshList dispatch happens only after the sync succeeds; on failure the error is
		/// logged and nothing is refreshed. OnNewFriendAccepted below behaves the same way.
		/// </summary>
		[Handler]
		private void OnNewFriendInvitation(FriendInvitedMessage message)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.SyncFriendAsync(result =>
			{
				new FriendUIModule.RefreshList().Dispatch();
			}, result =>
			{
				Trace.Error("SyncFriendAsync is Failed:" + result.msg);
			});
		}

		[Handler]
		private void OnNewFriendAccepted(FriendAcceptedMessage message)
		{
			var rpcModule = GameSystem.FindModule<RPCModule>();
			rpcModule.Friend.SyncFriendAsync(result =>
			{
				new FriendUIModule.RefreshList().Dispatch();
			}, result =>
			{
				Trace.Error("SyncFriendAsync is Failed:" + result.msg);
			});
		}

		/// <summary>
		/// FriendPopup's _UpdateIndicatorStatus reads HasFriendRequest only after Query() succeeds;
		/// Any stops at the first received request.
		/// </summary>
		[Handler]
		private bool Handler(HasFriendRequestQuery query)
		{
			var reqList = PullFriendRequestList();
			query.HasFriendRequest = reqList.Any();
			return true;
		}
		#endregion
	}
}
