/*
 * Walks the guild flow through the client's dispatcher, against a server that is also called
 * directly for a second user. EnterGuild switches to the Guild state after registering handlers,
 * and these record each JoiningGuild flag and each chat entry pushed to the client in the two
 * lists, which the tests then read. CreateGuild tops up the user's gold and makes a guild. The
 * other user then applies, posts or gives a card through Server.Call, and ReadChat asks the client
 * for its current chat list. Every test names its guild with a random six-character suffix, so
 * names do not collide.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.UI.Guild;

namespace Program.Tests.Social
{
    /// <summary>
    /// From the main menu to the guild screen; outside a guild the user makes one, a
    /// message typed in the chat reaches the guild and is read back with another member's, and a
    /// card asked for is given by that member.
    /// </summary>
    public class GuildTests : TestHost
    {
        /// <summary>
        /// One IsJoin per JoiningGuild message: entering outside a guild gives false, and creating
        /// a guild adds true.
        /// </summary>
        readonly List<bool> joins = new List<bool>();
        /// <summary>
        /// Chat entries pushed to the client, in arrival order; the tests wait on its count.
        /// </summary>
        readonly List<IChatData> received = new List<IChatData>();

        void EnterGuild()
        {
            // The handlers are registered before SwitchToState is dispatched, so nothing sent on
            // entering the state is missed; waiting for the first join flag means callers start
            // with one entry in joins.
            SwitchAndWait(() =>
            {
                GameSystem.Dispatcher.RegisterHandler<GuildMessage.JoiningGuild>(m => joins.Add(m.IsJoin));
                GameSystem.Dispatcher.RegisterHandler<GuildMessage.ReceiveChatData>(m => received.Add(m.ChatData));
                new MVStateModule.SwitchToState(MVStateModule.State.Guild).Dispatch();
            }, MVStateModule.State.Guild);
            Wait(() => joins.Count == 1);
        }

        List<IChatData> ReadChat()
        {
            List<IChatData> chat = null;
            // chat stays null until the reply's callback sets it, which the Wait polls.
            new GuildMessage.RequestChatDataList().Request<GuildMessage.RequestChatDataList>(reply => chat = reply.ChatDataList);
            Wait(() => chat != null);
            return chat;
        }

        /// <summary>
        /// Made by the user, who has the gold for it.
        /// </summary>
        void CreateGuild(string name)
        {
            // Free gold is set to 6000 so creation is affordable; with 1000 left afterwards,
            // creating costs 6000 − 1000 = 5000.
            var gold = User.Document.Read("money", "Gold");
            gold["free"] = 6000;
            User.Document.Write("money", "Gold", gold);
            // null while the reply is pending, then the reply's IsSuccess.
            bool? created = null;
            new GuildMessage.CreateGuild
            {
                GuildName = name,
                CreateData = new GuildOptionData { EmblemName = "Emblem01", Location = "Global", OpenType = OpenType.Public },
            }.Request<GuildMessage.CreateGuild>(reply => created = reply.IsSuccess);
            Wait(() => created != null);
            Assert.True(created);
        }

        [Fact]
        public void AChatMessagePostedIsReadBack()
        {
            EnterGuild();
            Assert.Equal(new[] { false }, joins);

            // Format "N" gives 32 hex digits with no dashes, and the first 6 are kept.
            CreateGuild("Guild_" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            Assert.Equal(new[] { false, true }, joins);
            // 6000 set by CreateGuild minus the 5000 cost leaves 1000.
            Assert.Equal(1000, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);

            // The tab bar opens the chat (the blank scene holds no tabs to click).
            new GuildMessage.ChangeTab { Tab = GuildTabUI.Tab.Chat }.Dispatch();
            // Typed in the chat's input field, as the player ends the edit.
            var input = GameObject.Find("GuildMain Canvas/GuildChatUI/ChatInputField").GetComponent<InputField>();
            // Invoking onEndEdit runs the same listeners as the player ending the edit, which send
            // the text.
            input.onEndEdit.Invoke("Hello guild");
            Wait(() => received.Count == 1);
            // The user's own message comes back typed Chat_Me.
            var mine = Assert.IsType<ChatData_Chat>(received[0]);
            Assert.Equal(ChatType.Chat_Me, mine.ChatType);
            Assert.Equal("Hello guild", mine.ChatText);

            // Another member writes too; the chat is read back, oldest first.
            var rival = CreateOtherUser();
            var search = Server.Call(rival, "Guild", "Search", new JObject { ["guildName"] = "" });
            // The search by an empty name can return other guilds, so the rival picks the one
            // whose members include the user's id.
            Server.Call(rival, "Guild", "Apply", new JObject { ["guildId"] = search["guilds"].First(g => g["members"].Any(m => (long)m["userId"] == User.Id))["guildId"], ["introduce"] = "hi" });
            Server.Call(rival, "GuildChat", "Post", new JObject { ["text"] = "Welcome" });

            var chat = ReadChat();
            // Notices are compared by NoticeType and chats by text: the room-created notice, the
            // user's message, the rival's join notice, then the rival's post.
            Assert.Equal(new[] { "Notice:RoomCreated", "Chat_Me:Hello guild", "Notice:Join", "Chat:Welcome" },
                chat.Select(c => c.ChatType + ":" + (c is ChatData_Notice ? ((ChatData_Notice)c).NoticeType : c.ChatText)));
            // Index 3 is the rival's post, which carries the rival's name.
            Assert.Equal(NameOf(rival), ((ChatData_Chat)chat[3]).CharacterName);
        }

        [Fact]
        public void TheChatShowsEachMessageInItsSlotOldestFirst()
        {
            EnterGuild();
            CreateGuild("Guild_" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            new GuildMessage.ChangeTab { Tab = GuildTabUI.Tab.Chat }.Dispatch();
            GameObject.Find("GuildMain Canvas/GuildChatUI/ChatInputField").GetComponent<InputField>().onEndEdit.Invoke("Hello guild");
            Wait(() => received.Count == 1);

            // Each message gets a slot under the content, named by its chat index, with its item.
            var content = Object.FindObjectOfType<GuildChatScrollRect>().content;
            var chat = ReadChat();
            // The wait holds until there are at least as many slots as chat entries and the last
            // slot has its ScrollItem, so the checks do not run on a half-filled list.
            Wait(() => content.childCount >= chat.Count && content.GetChild(content.childCount - 1).GetComponentInChildren<ZenviRen.UI.ScrollItem>() != null);
            // Comparing the two sequences also requires the slot count to equal the chat count.
            Assert.Equal(chat.Select(c => c.ChatIndex.ToString()), Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
            Assert.All(Enumerable.Range(0, content.childCount), i => Assert.NotNull(content.GetChild(i).GetComponentInChildren<ZenviRen.UI.ScrollItem>()));
        }

        [Fact]
        public void ACardAskedForIsGivenByAnotherMember()
        {
            EnterGuild();
            CreateGuild("Guild_" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            var rival = CreateOtherUser();
            var guildId = Server.Call(User, "Guild", "ReadMyGuild", new JObject())["guild"]["guildId"];
            Server.Call(rival, "Guild", "Apply", new JObject { ["guildId"] = guildId, ["introduce"] = "hi" });
            var rivalCard = rival.Document.Read("card", "SquirrelGirlDoreenAlleneGreen");
            // The rival gets 2 extra copies, so after giving one it holds 1, as the last assert
            // checks.
            rivalCard["extra"] = 2;
            rival.Document.Write("card", "SquirrelGirlDoreenAlleneGreen", rivalCard);

            // Only the rarities of the guild's level can be asked for.
            Assert.True(new GuildMessage.CardRequestable { CardRarity = EvtaRel.CardRarity.Common }.Query());
            Assert.False(new GuildMessage.CardRequestable { CardRarity = EvtaRel.CardRarity.Epic }.Query());

            var card = ServerData.User.Card.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue("SquirrelGirlDoreenAlleneGreen"));
            int extra = card.extra;
            new GuildMessage.RequestCard { CardRow = card }.Dispatch();
            Wait(() => received.Count == 1);
            var request = Assert.IsType<ChatData_RequestCard>(received[0]);
            Assert.True(request.IsMyReqeust);
            // The request starts at 0 given out of at most 10.
            Assert.Equal(new[] { 0, 10 }, new[] { request.Count, request.MaxCount });
            Assert.Equal("SquirrelGirlDoreenAlleneGreen", ServerData.User.CardRequest.TryRead().cardName);

            // SupportCard names the requesting user, the request's chat index and the card.
            Server.Call(rival, "GuildChat", "SupportCard", new JObject { ["userId"] = User.Id, ["chatIndex"] = request.ChatIndex, ["cardName"] = "SquirrelGirlDoreenAlleneGreen" });
            var read = ReadChat().OfType<ChatData_RequestCard>().Single();
            Assert.Equal(1, read.Count);
            // The copy given is in the user's data with the next reply.
            Assert.Equal(extra + 1, ServerData.User.Card.ReadByKey(card.cardName).extra);
            Assert.Equal(1, (int)rival.Document.Read("card", "SquirrelGirlDoreenAlleneGreen")["extra"]);
        }
    }
}
