using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.UI.Guild;

namespace Program.Tests.Localization
{
    /// <summary>
    /// Job 26 where a screen formats a text of the table: the guild chat counts down the user's
    /// card request in the table's time texts.
    /// </summary>
    public class FormattedTextTests : TestHost
    {
        [Fact]
        public void TheGuildCardRequestCountsItsTimeDown()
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
                CreateData = new GuildOptionData { EmblemName = "Emblem01", Location = "Global", OpenType = OpenType.Public },
            }.Request<GuildMessage.CreateGuild>(reply => { });
            Wait(() => joined == true);

            // The chat tab shows the request's time.
            new GuildMessage.ChangeTab { Tab = GuildTabUI.Tab.Chat }.Dispatch();
            var card = ServerData.User.Card.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue("SquirrelGirlDoreenAlleneGreen"));
            new GuildMessage.RequestCard { CardRow = card }.Dispatch();
            // The request lasts 6 hours: under that, hours and minutes.
            var time = ((Component)Object.FindObjectsOfType(typeof(GuildChatUI))[0]).transform.Find("Text_RequestTime").GetComponent<Text>();
            Wait(() => time.text.EndsWith("5h 59m"));
        }
    }
}
