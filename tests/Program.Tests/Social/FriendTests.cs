/*
 * Tests the friend screen by dispatching its request messages and collecting the lists sent back,
 * while Server.Call acts as the other players on the server. The constructor registers one handler
 * that appends every FriendList message to a shared list. ShowList clears that list, asks for one
 * tab, waits for an answer and returns that tab's user names. The assertions check both what the
 * client shows and the friend rows in each player's server document.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Friend;

namespace Program.Tests.Social
{
    /// <summary>
    /// From the main menu, the friend screen's requests go through the friend modules to
    /// the server; a request sent is accepted by the other player, one received is accepted here,
    /// and the friend list shows both.
    /// </summary>
    public class FriendTests : TestHost
    {
        /// <summary>
        /// Filled only by the handler registered in the constructor; ShowList clears it before each
        /// request so that the last entry answers that request.
        /// </summary>
        readonly List<FriendUIModule.FriendList> lists = new List<FriendUIModule.FriendList>();

        public FriendTests()
        {
            GameSystem.Dispatcher.RegisterHandler<FriendUIModule.FriendList>(m => lists.Add(m));
        }

        List<string> ShowList(FriendListType type)
        {
            lists.Clear();
            new FriendUIModule.RequestFriendList { FriendListType = type }.Dispatch();
            Wait(() => lists.Count > 0);
            // Guards against a list of another tab arriving in between, since the list collects
            // every FriendList message.
            Assert.Equal(type, lists.Last().CurrentType);
            return lists.Last().FriendScrollDataList.Select(x => x.UserCache.userName).ToList();
        }

        [Fact]
        public void AFriendRequestSentAndOneReceivedAreAccepted()
        {
            var rival = CreateOtherUser();
            var me = RenameUser();
            var completed = false;
            GameSystem.Dispatcher.RegisterHandler<FriendUIModule.SendFriendRequestComplete>(m => completed = true);

            // Sent from the request popup's message: it waits on the Send tab.
            ShowList(FriendListType.Friend);
            // The completion handler registered above stays for the rest of the test; the flag
            // only goes from false to true.
            new FriendUIModule.SendFriendRequest { FriendName = NameOf(rival) }.Dispatch();
            Wait(() => completed);
            Assert.Equal(new[] { NameOf(rival) }, ShowList(FriendListType.Send));
            // The request is kept in the rival's server document, under the sender's new name,
            // with status "i".
            Assert.Equal("i", (string)rival.Document.Read("friendRequest", me)["status"]);

            // The other player takes it.
            Server.Call(rival, "Friend", "AcceptFriend", new JObject { ["friendName"] = me });
            // The acceptance happened on the server only, so each ShowList asks the client again
            // and gets the updated tabs.
            Assert.Empty(ShowList(FriendListType.Send));
            Assert.Equal(new[] { NameOf(rival) }, ShowList(FriendListType.Friend));

            // A third player asks; the request shows among those received and is taken here.
            var other = CreateOtherUser();
            Server.Call(other, "Friend", "InviteFriend", new JObject { ["friendName"] = me });
            Assert.Equal(new[] { NameOf(other) }, ShowList(FriendListType.Received));
            var query = new HasFriendRequestQuery();
            Assert.True(query.Query() && query.HasFriendRequest);

            new FriendUIModule.AcceptFriendRequest { FriendName = NameOf(other) }.Dispatch();
            // ShowList cannot be used here because accepting answers with a refreshed Received
            // list. The list is not cleared first, so an earlier Received list with one row could
            // be the last entry; requiring zero rows waits for the refreshed one.
            Wait(() => lists.Count > 0 && lists.Last().CurrentType == FriendListType.Received && lists.Last().FriendScrollDataList.Count == 0);
            // Both sides are sorted because the friend tab's order is not checked.
            Assert.Equal(new[] { NameOf(other), NameOf(rival) }.OrderBy(x => x), ShowList(FriendListType.Friend).OrderBy(x => x));
            Assert.NotNull(other.Document.Read("friend", me));
        }

        [Fact]
        public void RequestsAreRefusedToUnknownUsersAndTwice()
        {
            var rival = CreateOtherUser();
            var me = RenameUser();
            var failures = new List<string>();
            var rpc = GameSystem.FindModule<SELRINOR.Network.RPCModule>();
            // Each callback appends to one list, so the expected order below holds only if the
            // answers arrive in call order. The calls are an unknown name, a first invite, the
            // same invite again, and accepting a request the rival never sent.
            rpc.Friend.InviteFriendAsync("nobody-" + me, r => failures.Add("sent"), e => failures.Add(e.msg));
            rpc.Friend.InviteFriendAsync(NameOf(rival), r => failures.Add("sent"), e => failures.Add(e.msg));
            rpc.Friend.InviteFriendAsync(NameOf(rival), r => failures.Add("sent"), e => failures.Add(e.msg));
            rpc.Friend.AcceptFriendAsync(NameOf(rival), r => failures.Add("accepted"), e => failures.Add(e.msg));
            Wait(() => failures.Count == 4);
            Assert.Equal(new[] { "USER_NOT_FOUND", "sent", "ALREADY_REQUESTED", "NO_REQUEST" }, failures);

            // Two requests crossing make friends at once.
            Server.Call(rival, "Friend", "InviteFriend", new JObject { ["friendName"] = me });
            // The rival's invite meets the pending one from this user, so a friend row appears
            // without any acceptance call.
            Assert.NotNull(rival.Document.Read("friend", me));
        }

        [Fact]
        public void SearchAndRecommendationsShowOtherPlayers()
        {
            var rival = CreateOtherUser();
            var found = new List<FriendUIModule.FindedFriendList>();
            GameSystem.Dispatcher.RegisterHandler<FriendUIModule.FindedFriendList>(m => found.Add(m));
            new FriendUIModule.RequestSearchFriend { FriendName = NameOf(rival) }.Dispatch();
            new FriendUIModule.RequestSearchFriend { FriendName = "nobody-" + NameOf(rival) }.Dispatch();
            // The expected answers are in dispatch order: the first search finds the rival, the
            // second finds nobody.
            Wait(() => found.Count == 2);
            Assert.Equal(NameOf(rival), found[0].UserCacheList.Single().userName);
            // A newly created user is expected at level 1.
            Assert.Equal(1, found[0].UserCacheList.Single().level);
            Assert.Empty(found[1].UserCacheList);

            // Contains, not Equal, because the recommendations may hold other players too.
            Assert.Contains(NameOf(rival), ShowList(FriendListType.Recommend));
        }
    }
}
