using System.Collections.Generic;
using System.Linq;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace Program.Tests.Cards
{
    /// <summary>
    /// Decompose: in the renewal table's open period the main menu shows its notice once a
    /// login, which leads to the decompose screen, listing the renewed cards at the user's levels;
    /// a card opens its change log (its row before the renewal beside its row now), from which it
    /// is ground for particles and the gold of its level-ups.
    /// </summary>
    public class DecomposeTests : TestHost
    {
        const string Rhino = "RhinoAlekseiMikhailovichSytsevich";

        [Fact]
        public void TheRenewalsNoticeLeadsToTheRenewedCardsWhichAreGroundOnce()
        {
            // The decompose scene as its scene file holds it: its camera and its card list.
            EngineHost.RegisterScene("DecomposeScene", () =>
            {
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                var canvas = Object.Instantiate(Resources.Load<GameObject>("DecomposeCanvas"));
                canvas.transform.Find("ChangedCardListUI").GetComponent<ChangedCardListUI>();
            });
            Wait(() => Shown<DecomposeNoticePopup>() != null);

            // The user's Rhino at level 3 with one extra copy; at the next login the server counts
            // its copies: 1, the 2 and 4 its level-ups took, and the extra one.
            var rhino = EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(Rhino);
            Call<ZenviRen.Protocol.TestingCard_SetLevel.Ret>((rpc, ok, fail) => rpc.TestingCard.SetLevelAsync(rhino, 3, ok, fail));
            Call<ZenviRen.Protocol.TestingCard_AddMany.Ret>((rpc, ok, fail) => rpc.TestingCard.AddManyAsync(new List<EvtaRel.CardName> { rhino }, 1, ok, fail));
            Restart();
            Wait(() => Shown<DecomposeNoticePopup>() != null);
            var lists = new List<ChangedCardListUI.Initilaize>();
            var rewards = new List<ModalModule.OpenMailRewardCall>();
            GameSystem.Dispatcher.RegisterHandler<ChangedCardListUI.Initilaize>(m => lists.Add(m));
            GameSystem.Dispatcher.RegisterHandler<ModalModule.OpenMailRewardCall>(m => rewards.Add(m));

            // (The restarted program's states are told to this test by the screen's list.)
            Click(Shown<DecomposeNoticePopup>(), "ConfirmButton");
            Wait(() => lists.Count == 1);
            var shown = Assert.Single(lists).ChangedCardList;
            Assert.Equal(new[] { Rhino, "LokiLaufeyson" }, shown.Select(x => x.CardName));
            Assert.Equal(3, shown[0].Level);

            // Rhino's change log: the row before the renewal and the row now; its decompose button
            // opens the grind's popup, whose confirm grinds the card.
            new ChangedCardListUI.Call_CardChangedLogPopup { CardName = Rhino }.Dispatch();
            Wait(() => Shown<CardChangeLogPopup>() != null);
            var popup = Shown<CardChangeLogPopup>();
            Assert.NotEqual(popup.transform.Find("BeforeBalance/Text_Atk").GetComponent<UnityEngine.UI.Text>().text, popup.transform.Find("AfterBalance/Text_Atk").GetComponent<UnityEngine.UI.Text>().text);
            Click(popup, "Button_Decompose");
            Wait(() => Shown<DecomposePopup>() != null);
            var particles = ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.UncommonParticle)?.free ?? 0;
            var gold = ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free;
            Click(Shown<DecomposePopup>(), "Button_OK");
            Wait(() => rewards.Count == 1);

            var rarity = ZenviRen.Data.DB.CardRarityDataRepository.Data[EvtaRel.CardRarity.Uncommon];
            var levelUpGold = ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredGold(EvtaRel.CardRarity.Uncommon, 1) + ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredGold(EvtaRel.CardRarity.Uncommon, 2);
            Assert.Equal(new[] { ("UncommonParticle", 8 * rarity.ParticleExchange), ("Gold", levelUpGold) }, rewards[0].RewardDataList.Select(x => (x.ProductName, x.Count)));
            Assert.Equal(particles + 8 * rarity.ParticleExchange, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.UncommonParticle).free);
            Assert.Equal(gold + levelUpGold, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);
            Assert.Null(ServerData.User.Card.ReadByKey(rhino));

            // A second try: the change log offers no copies to grind, and the server refuses.
            new ChangedCardListUI.Call_CardChangedLogPopup { CardName = Rhino }.Dispatch();
            Wait(() => Shown<CardChangeLogPopup>() != null);
            Assert.False(Shown<CardChangeLogPopup>().transform.Find("Button_Decompose").GetComponent<UnityEngine.UI.Button>().interactable);
            string error = null;
            Rpc.Card.GrindReworkedAsync(rhino, r => error = "ground", e => error = e.msg);
            Wait(() => error != null);
            Assert.Equal("NOT_REWORKED", error);
            Assert.Equal(gold + levelUpGold, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);
        }
    }
}
