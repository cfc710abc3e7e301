using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Cards
{
    /// <summary>
    /// From the main menu to the card book, a card's detail is opened with its level-up
    /// part and levelled up: CardLevelUpModule asks the server, which spends the extra copies and
    /// the gold; the level-up presentation plays and, tapped through, shows the card at its new
    /// level.
    /// </summary>
    public class CardLevelUpTests : TestHost
    {
        const string CardName = "SquirrelGirlDoreenAlleneGreen";

        static T FindLoaded<T>() where T : Component
        {
            return Resources.FindObjectsOfTypeAll<T>().LastOrDefault(c => c.gameObject.scene.isLoaded && c.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ACardIsLevelledUpFromItsDetail()
        {
            CloseAttendancePopup();

            // The new user's Common card got its two extra copies (the first level-up step costs
            // 2 copies and 50 gold).
            var row = User.Document.Read("card", CardName);
            row["extra"] = 2;
            User.Document.Write("card", CardName, row);

            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.CardBook).Dispatch(), MVStateModule.State.CardBook);

            new ModalModule.OpenDetailCardPopup
            {
                CardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(CardName),
                Level = 1,
                SetupUpgrade = true,
            }.Dispatch();
            Wait(() => FindLoaded<DetailCardPopup>() != null);
            FindLoaded<DetailCardPopup>().transform.Find("UpgradeButton").GetComponent<Button>().onClick.Invoke();

            var card = EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(CardName);
            Wait(() => ServerData.User.Card.ReadByKey(card).level == 2);
            Assert.Equal(0, ServerData.User.Card.ReadByKey(card).extra);
            Assert.Equal(950, ServerData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);

            // The presentation plays until tapped; then the card's detail opens again.
            var presentation = FindLoaded<ZenviRen.CardLevelUpScene.CardLevelUpPresentation>();
            Assert.True(presentation.IsPlaying);
            presentation.transform.Find("Input/InputBlock").GetComponent<Button>().onClick.Invoke();
            Wait(() => FindLoaded<DetailCardPopup>() != null);
            Assert.False(presentation.IsPlaying);
        }
    }
}
