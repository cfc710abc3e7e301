using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.UI.HomeMenu;

namespace Program.Tests.Tutorial
{
    /// <summary>
    /// A new user's first main menu plays the tutorial's first guide, on the tutorial
    /// canvas, before the attendance popup and the card renewal's notice; the guide finished is
    /// kept on the server, so the next run's main menu goes on without it.
    /// </summary>
    public class TutorialTests : TestHost
    {
        public TutorialTests() : base(false)
        {
        }

        static bool Says(string key)
        {
            var text = DB.LocalizationDataRepository.TranslateText(key);
            return GameObject.Find("UITutorialCanvas").GetComponentsInChildren<Text>().Any(x => x.text == text);
        }

        [Fact]
        public void TheFirstMainMenuPlaysTheFirstGuideAndTheServerKeepsItFinished()
        {
            var tutorial = GameSystem.FindModule<TutorialModule>();
            Wait(() => tutorial.IsPlaying);
            Assert.True(Says("Text/Tutorial/MainMenuScene/Welcome"));

            // A tap goes on to the campaign button, lit up on the tutorial canvas.
            new TutorialModule.ProgressCall().Dispatch();
            var campaign = GameObject.Find("HomeMenuMap").GetComponent<HomeMenuMap>().Button_Campaign;
            Assert.True(Says("Text/Tutorial/MainMenuScene/Campaign"));
            Assert.Contains(campaign, GameObject.Find("UITutorialCanvas").GetComponentsInChildren<Button>());
            Assert.Null(Shown<AttendanceCheckPopup_new>());
            Assert.Null(Shown<DecomposeNoticePopup>());

            // Its click opens the campaign and ends the guide; the world map's comes next.
            SwitchAndWait(() => campaign.onClick.Invoke(), MVStateModule.State.Worldmap);
            Wait(() => (int?)User.Document.Read("account", "")["tutorialProgress"] == 1);
            Assert.True(tutorial.IsPlaying);
            Assert.True(Says("Text/Tutorial/WorldmapScene/Stage"));

            // The next run's main menu has no guide: the attendance popup opens, and the card
            // renewal's notice.
            Restart();
            Assert.False(GameSystem.FindModule<TutorialModule>().IsPlaying);
            Wait(() => Shown<DecomposeNoticePopup>() != null);
            CloseAttendancePopup();
        }
    }
}
