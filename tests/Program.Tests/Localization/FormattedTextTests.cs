using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.UI.Guild;

namespace Program.Tests.Localization
{
    /// <summary>
    /// Where a screen formats a text of the table: the guild chat counts down the user's
    /// card request in the table's time texts, and a guild notice names a member's new grade.
    /// </summary>
    public class FormattedTextTests : TestHost
    {
        /// <summary>
        /// From the main menu to the guild screen, where the user makes a guild of that kind.
        /// </summary>
        void EnterNewGuild(OpenType openType)
        {
            bool? joined = null;
            SwitchAndWait(() =>
            {
                GameSystem.Dispatcher.RegisterHandler<GuildMessage.JoiningGuild>(m => joined = m.IsJoin);
                new MVStateModule.SwitchToState(MVStateModule.State.Guild).Dispatch();
            }, MVStateModule.State.Guild);
            Wait(() => joined != null);
            var gold = User.Document.Read("money", "Gold");
            gold["free"] = 6000;
            User.Document.Write("money", "Gold", gold);
            new GuildMessage.CreateGuild
            {
                GuildName = "Guild_" + System.Guid.NewGuid().ToString("N").Substring(0, 6),
                CreateData = new GuildOptionData { EmblemName = "Emblem01", Location = "Global", OpenType = openType },
            }.Request<GuildMessage.CreateGuild>(reply => { });
            Wait(() => joined == true);
        }

        [Fact]
        public void TheGuildCardRequestCountsItsTimeDown()
        {
            EnterNewGuild(OpenType.Public);

            // The chat tab shows the request's time.
            new GuildMessage.ChangeTab { Tab = GuildTabUI.Tab.Chat }.Dispatch();
            var card = ServerData.User.Card.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue("SquirrelGirlDoreenAlleneGreen"));
            new GuildMessage.RequestCard { CardRow = card }.Dispatch();
            // The request lasts 6 hours: under that, hours and minutes.
            var time = ((Component)Object.FindObjectsOfType(typeof(GuildChatUI))[0]).transform.Find("Text_RequestTime").GetComponent<Text>();
            Wait(() => time.text.EndsWith("5h 59m"));
        }

        [Fact]
        public void AGuildNoticeNamesTheNewGrade()
        {
            EnterNewGuild(OpenType.Private);
            // Another player asks to join; the user takes the request (the request popup's accept).
            var rival = CreateOtherUser();
            var guildId = Server.Call(User, "Guild", "ReadMyGuild", new JObject())["guild"]["guildId"];
            Server.Call(rival, "Guild", "Apply", new JObject { ["guildId"] = guildId, ["introduce"] = "hi" });
            bool accepted = false;
            GameSystem.Dispatcher.RegisterHandler<GuildJoinRequestPopup.Update>(m => accepted = true);
            new GuildMessage.AcceptJoin { UserName = NameOf(rival) }.Dispatch();
            Wait(() => accepted);

            // The guild menu's grade button lists the members; the rival's row opens its grade menu,
            // whose Elder button gives the grade.
            GuildGradePopup.Show members = null;
            GuildGradePopup.Update changed = null;
            GameSystem.Dispatcher.RegisterHandler<GuildGradePopup.Show>(m => members = m);
            GameSystem.Dispatcher.RegisterHandler<GuildGradePopup.Update>(m => changed = m);
            new GuildMessage.Call_GuildGradePopup().Dispatch();
            Wait(() => members != null && Shown<GuildGradePopup>() != null);
            new MemberGradePopup.Show
            {
                MemberData = members.DetailData.MemberList.Single(m => !m.IsMyData),
                MyData = members.MyMemberData,
                PopupRoot = Shown<GuildGradePopup>().transform,
            }.Dispatch();
            // Shown once it has moved beside the row, a frame later.
            Wait(() => Shown<MemberGradePopup>() != null && Shown<MemberGradePopup>().GetComponent<CanvasGroup>().alpha == 1f);
            var menu = Shown<MemberGradePopup>();
            Click(menu, "ButtonElder");
            Wait(() => changed != null);

            // The chat reads the notices in the table's texts.
            List<IChatData> chat = null;
            new GuildMessage.RequestChatDataList().Request<GuildMessage.RequestChatDataList>(reply => chat = reply.ChatDataList);
            Wait(() => chat != null);
            Assert.Equal(new[] { "The guild was created.", NameOf(rival) + " joined the guild.", NameOf(rival) + " is now Elder." },
                chat.OfType<ChatData_Notice>().Select(n => n.ChatText));
        }
    }
}
