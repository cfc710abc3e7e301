using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Cards
{
    /// <summary>
    /// Job 18: from the main menu to the card book, a card's detail is opened with its level-up
    /// part and levelled up: CardLevelUpModule asks the server, which spends the extra copies and
    /// the gold; the level-up presentation plays and, tapped through, shows the card at its new
    /// level.
    /// </summary>
    public class CardLevelUpTests : IDisposable
    {
        const string CardName = "SquirrelGirlDoreenAlleneGreen";

        public CardLevelUpTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static void RunUntil(Func<bool> done, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !done(); ++i)
                EngineHost.Frame();
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        static T FindLoaded<T>() where T : Component
        {
            return Resources.FindObjectsOfTypeAll<T>().LastOrDefault(c => c.gameObject.scene.isLoaded && c.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ACardIsLevelledUpFromItsDetail()
        {
            var completed = new List<MVStateModule.State>();
            bool listening = false;
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            RunUntil(() =>
            {
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m.State));
                    listening = true;
                }
                return completed.Contains(MVStateModule.State.MainMenu);
            });
            // The new day's login opens the attendance popup over the main menu; the player
            // closes it.
            RunUntil(() => FindLoaded<ZenviRen.UI.AttendanceCheckPopup_new>() != null);
            FindLoaded<ZenviRen.UI.AttendanceCheckPopup_new>().transform.Find("Button_Close").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => FindLoaded<ZenviRen.UI.AttendanceCheckPopup_new>() == null);

            // The new user's Common card got its two extra copies (the first level-up step costs
            // 2 copies and 50 gold).
            var serverData = GameSystem.FindModule<ServerDataModule>();
            var user = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress).Users.Single(u => u.Id == serverData.UserId);
            var row = user.Document.Read("card", CardName);
            row["extra"] = 2;
            user.Document.Write("card", CardName, row);

            new MVStateModule.SwitchToState(MVStateModule.State.CardBook).Dispatch();
            RunUntil(() => completed.Contains(MVStateModule.State.CardBook));

            new ModalModule.OpenDetailCardPopup
            {
                CardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(CardName),
                Level = 1,
                SetupUpgrade = true,
            }.Dispatch();
            RunUntil(() => FindLoaded<DetailCardPopup>() != null);
            FindLoaded<DetailCardPopup>().transform.Find("UpgradeButton").GetComponent<Button>().onClick.Invoke();

            var card = EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(CardName);
            RunUntil(() => serverData.User.Card.ReadByKey(card).level == 2);
            Assert.Equal(0, serverData.User.Card.ReadByKey(card).extra);
            Assert.Equal(950, serverData.User.Money.ReadByKey(EvtaRel.MoneyType.Gold).free);

            // The presentation plays until tapped; then the card's detail opens again.
            var presentation = FindLoaded<ZenviRen.CardLevelUpScene.CardLevelUpPresentation>();
            Assert.True(presentation.IsPlaying);
            presentation.transform.Find("Input/InputBlock").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => FindLoaded<DetailCardPopup>() != null);
            Assert.False(presentation.IsPlaying);
        }
    }
}
