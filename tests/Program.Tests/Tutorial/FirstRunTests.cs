using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using IxmeZa;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using Campaign = Program.Tests.Story.CampaignTests;
using Progress = ZenviRen.JoinBattleLineModule.TutorialProgress;
using State = MVStateModule.State;

namespace Program.Tests.Tutorial
{
    /// <summary>
    /// The first-run tutorial (JoinBattleLineModule): a new device (no saved user, the
    /// tutorial not FINISHED) starts as a player not yet registered, whose name the Registration
    /// state takes to make the user.
    /// </summary>
    public class FirstRunTests : IDisposable
    {
        readonly List<State> entered = new List<State>();

        public FirstRunTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
        }

        public void Dispose()
        {
            // A test may leave a duel playing: the presentation's scheduler is static, and only the
            // duel scene's module clears it, as it goes.
            ZenviRen.Presentation.Scheduler.Clear();
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static State Current => GameSystem.IsInitialized ? GameSystem.FindModule<MVStateModule>().CurrentState : State.None;

        static GameServer Server => GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);

        static ConfirmCancelPopup Dialogue()
        {
            TestHost.RunUntil(() => TestHost.Shown<ConfirmCancelPopup>() != null, 600);
            return TestHost.Shown<ConfirmCancelPopup>();
        }

        /// <summary>
        /// The skip question, asked as the program has started; the states entered from then on
        /// are kept.
        /// </summary>
        void AnswerSkip(string button)
        {
            var question = Dialogue();
            GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => entered.Add(m.State));
            TestHost.Click(question, button);
        }

        static void Register(string name)
        {
            GameObject.Find("RegistrationCanvas/InputField").GetComponent<InputField>().text = name;
            GameObject.Find("RegistrationCanvas/Button_OK").GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void TheSkippedTutorialRegistersTheNameAndEndsAtTheMainMenu()
        {
            // Yes skips it all: the world map starts stage 100002, which is the Registration.
            AnswerSkip("ConfirmButton");
            TestHost.RunUntil(() => Current == State.Registration, 600);
            Assert.False(LoginModule.IsLoggedIn);

            // An empty name is refused and said; the player types another.
            Register("");
            Assert.Contains(DB.LocalizationDataRepository.TranslateText("Text/Registration/UnavailableName"),
                Dialogue().GetComponentsInChildren<Text>().Select(t => t.text));
            TestHost.Click(Dialogue(), "ConfirmButton");
            var name = "Newcomer_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Register(name);
            TestHost.RunUntil(() => Current == State.MainMenu, 600);

            var user = Server.FindUserByName(name);
            Assert.Equal(user.Id, GameSystem.FindModule<ServerDataModule>().UserId);
            TestHost.RunUntil(() => user.Document.ReadAll("deck").Count == 3);
            Assert.Equal(new[] { "StarterDeck", "PvPDeck01", "PvPDeck02" }, user.Document.ReadAll("deck").Select(d => (string)d["name"]));

            // The next start logs the user in; the tutorial stays finished.
            RestartManager.Restart();
            TestHost.RunUntil(() => Current == State.MainMenu && LoginModule.IsLoggedIn, 600);
            Assert.Equal(user.Id, GameSystem.FindModule<ServerDataModule>().UserId);
            Assert.Equal((int)Progress.FINISHED, PlayerPrefs.GetInt("TutorialProgress"));
            Assert.Null(GameSystem.FindModule<JoinBattleLineModule>());
        }

        /// <summary>
        /// No plays it: the comics (their pages laid out), the intro duel, the second comics, the
        /// world map's stage 100001 and its duel, then the Registration; the registered user then
        /// plays stage 100002. The player turns the pages, starts each duel and wins it (the duel's
        /// debug win).
        /// </summary>
        [Fact]
        public void TheTutorialPlayedLeadsToTheRegistrationThenToTheNextStage()
        {
            foreach (var scene in new[] { "StoryCH1Comics_P1", "StoryCH1Comics_P2", "StoryCH1Comics" })
                EngineHost.RegisterScene(scene, () => Campaign.LayOutComicsScene(2));
            Campaign.LayOutDuelSceneBackground();

            AnswerSkip("CancelButton");
            TestHost.RunUntil(() =>
            {
                var comics = GameSystem.FindModule<ComicsBookModule>();
                if (comics != null && comics.GetCurrentPage().gameObject.activeSelf && Time.frameCount % 30 == 0)
                    new MVUIInputModule.MVUIDown().Dispatch("Next");
                if (Story.TrialTests.StageStartPopup() != null)
                    TestHost.Click(Story.TrialTests.StageStartPopup(), "ConfirmButton");
                var duel = GameSystem.FindModule<DuelModule>()?.Duel;
                if (duel != null && duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo)
                    GameSystem.FindModule<DuelModule>().AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duel.MyPlayerNo));
                return entered.LastOrDefault() == State.Registration;
            }, 3000);
            Assert.Equal(new[] { State.CampaignComics, State.Duel, State.CampaignComics, State.Worldmap, State.CampaignComics, State.Duel, State.Worldmap, State.Registration }, entered);
            Assert.Equal((int)Progress.CLEAR_FIRST_STAGE, PlayerPrefs.GetInt("TutorialProgress"));

            var name = "Player_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Register(name);
            TestHost.RunUntil(() => Current == State.Duel, 600);
            Assert.Equal("story/100002", Server.FindUserByName(name).DuelStage);
            Assert.Equal((int)Progress.FINISHED, PlayerPrefs.GetInt("TutorialProgress"));
        }
    }
}
