using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.DeckEditor;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;

namespace Program.Tests.Cards
{
    /// <summary>
    /// Decompose at max level: in the deck editor, a max-level card's decompose button
    /// opens the count's popup; its confirm grinds the copies chosen into the rarity's particles,
    /// shown in the reward popup, and the card is shown with the copies left. More copies than
    /// are left are refused. A renewed card's copies give what its popup shows.
    /// </summary>
    public class MaxLevelDecomposeTests : TestHost
    {
        [Fact]
        public void ExtraCopiesOfAMaxLevelCardAreGroundIntoParticles()
        {
            var venom = EnumImpl<CardName>.FromRawValue("VenomEdwardBrock");
            Call<ZenviRen.Protocol.TestingCard_SetLevel.Ret>((rpc, ok, fail) => rpc.TestingCard.SetLevelAsync(venom, 5, ok, fail));
            Call<ZenviRen.Protocol.TestingCard_AddMany.Ret>((rpc, ok, fail) => rpc.TestingCard.AddManyAsync(new List<CardName> { venom }, 3, ok, fail));
            DeckEditorSceneModule.ChangeBinder binder = null;
            var rewards = new List<ModalModule.OpenMailRewardCall>();
            GameSystem.Dispatcher.RegisterHandler<DeckEditorSceneModule.ChangeBinder>(m => binder = m);
            GameSystem.Dispatcher.RegisterHandler<ModalModule.OpenMailRewardCall>(m => rewards.Add(m));
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch(), MVStateModule.State.DeckEditor);

            // The card's decompose button (its detail's, at max level) offers its three extra
            // copies; one less is chosen.
            var element = binder.CardElementList.Single(x => x.CardData.name == venom.RawValue);
            new ModalModule.OpenSelectDecomposePopup { CardName = venom, Level = element.Level, CardCount = element.Extra }.Dispatch();
            Wait(() => Shown<SelectDecomposePopup>() != null);
            var before = ServerData.User.Money.ReadByKey(MoneyType.RareParticle)?.free ?? 0;
            Click(Shown<SelectDecomposePopup>(), "Button_Minus");
            Click(Shown<SelectDecomposePopup>(), "Button_OK");
            Wait(() => rewards.Count == 1);

            var particles = 2 * ZenviRen.Data.DB.CardRarityDataRepository.Data[CardRarity.Rare].MaxLevelExtraParticleExchange;
            Assert.Equal(new[] { ("RareParticle", particles) }, rewards[0].RewardDataList.Select(x => (x.ProductName, x.Count)));
            Assert.Equal(before + particles, ServerData.User.Money.ReadByKey(MoneyType.RareParticle).free);
            Wait(() => binder.CardElementList.Single(x => x.CardData.name == venom.RawValue).Extra == 1);

            // Two copies more than the one left: the server refuses, nothing is given or shown.
            new SelectDecomposePopup.DecomposeCard { CardName = venom, Count = 2 }.Dispatch();
            // The server answers in turn: once this second ask is refused, so was the popup's.
            string error = null;
            Rpc.Card.GrindMaxLevelAsync(venom, 2, r => error = "ground", e => error = e.msg);
            Wait(() => error != null);
            Assert.Equal("NOT_ENOUGH_CARD", error);
            Assert.Single(rewards);
            Assert.Equal(before + particles, ServerData.User.Money.ReadByKey(MoneyType.RareParticle).free);
            Assert.Equal(1, ServerData.User.Card.ReadByKey(venom).extra);

            // A renewed card (Loki, two extra copies): the popup shows its rarity's exchange a
            // copy, and the grind gives what it shows.
            var loki = EnumImpl<CardName>.FromRawValue("LokiLaufeyson");
            Call<ZenviRen.Protocol.TestingCard_SetLevel.Ret>((rpc, ok, fail) => rpc.TestingCard.SetLevelAsync(loki, 5, ok, fail));
            Call<ZenviRen.Protocol.TestingCard_AddMany.Ret>((rpc, ok, fail) => rpc.TestingCard.AddManyAsync(new List<CardName> { loki }, 2, ok, fail));
            new ModalModule.OpenSelectDecomposePopup { CardName = loki, Level = 5, CardCount = 2 }.Dispatch();
            Wait(() => Shown<SelectDecomposePopup>() != null);
            var renewed = 2 * ZenviRen.Data.DB.CardRarityDataRepository.Data[CardRarity.Rare].ParticleExchange;
            var preview = Shown<SelectDecomposePopup>().GetComponentInChildren<RewardSlot_V2>();
            Assert.Equal("+" + renewed, preview.transform.Find("CountText").GetComponent<UnityEngine.UI.Text>().text);
            Click(Shown<SelectDecomposePopup>(), "Button_OK");
            Wait(() => rewards.Count == 2);
            Assert.Equal(new[] { ("RareParticle", renewed) }, rewards[1].RewardDataList.Select(x => (x.ProductName, x.Count)));
            Assert.Equal(before + particles + renewed, ServerData.User.Money.ReadByKey(MoneyType.RareParticle).free);
        }
    }
}
