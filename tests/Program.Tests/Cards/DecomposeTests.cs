using System.Linq;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.UI;

namespace Program.Tests.Cards
{
    /// <summary>
    /// Job 18, decompose: in the renewal table's open period its notice leads to the decompose
    /// screen, which lists the renewed cards at the user's levels; a card opens its change log,
    /// its row before the renewal beside its row now.
    /// </summary>
    public class DecomposeTests : TestHost
    {
        [Fact]
        public void TheRenewalsNoticeLeadsToTheRenewedCardsAndTheirChangeLog()
        {
            // The decompose scene as its scene file holds it: its camera and its card list.
            EngineHost.RegisterScene("DecomposeScene", () =>
            {
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                var canvas = Object.Instantiate(Resources.Load<GameObject>("DecomposeCanvas"));
                canvas.transform.Find("ChangedCardListUI").GetComponent<ChangedCardListUI>();
            });
            CloseAttendancePopup();
            var lists = new System.Collections.Generic.List<ChangedCardListUI.Initilaize>();
            GameSystem.Dispatcher.RegisterHandler<ChangedCardListUI.Initilaize>(m => lists.Add(m));

            // The renewal module opens its notice; the notice's button goes to the decompose screen.
            var renewalType = typeof(ChangedCardListUI).Assembly.GetType("ZenviRen.CardRenewalModule", true);
            var renewal = typeof(GameSystem).GetMethod("FindModule").MakeGenericMethod(renewalType).Invoke(null, null);
            renewalType.GetMethod("OpenDecomposeNoticePopup").Invoke(renewal, null);
            Wait(() => Shown<DecomposeNoticePopup>() != null);
            SwitchAndWait(() => Click(Shown<DecomposeNoticePopup>(), "ConfirmButton"), MVStateModule.State.Decompose);

            var shown = Assert.Single(lists).ChangedCardList;
            Assert.Equal(new[] { "RhinoAlekseiMikhailovichSytsevich", "LokiLaufeyson" }, shown.Select(x => x.CardName));
            Assert.Equal(ServerData.User.Card.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue("LokiLaufeyson")).level, shown[1].Level);

            // A card of the list opens its change log: the row before the renewal and the row now.
            new ChangedCardListUI.Call_CardChangedLogPopup { CardName = "RhinoAlekseiMikhailovichSytsevich" }.Dispatch();
            Wait(() => Shown<CardChangeLogPopup>() != null);
            var popup = Shown<CardChangeLogPopup>();
            Assert.Equal("1", popup.transform.Find("BeforeBalance/Text_Atk").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("2", popup.transform.Find("AfterBalance/Text_Atk").GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
