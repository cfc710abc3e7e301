using System.Linq;
using IxmeZa;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 25: in the options the user picks the low graphics quality and turns the duel
    /// vibration off; both are kept across a restart (PlayerPrefs) and shown when the options
    /// open again. A language chosen restarts the game in it.
    /// </summary>
    public class SettingsTests : DailyTestBase
    {
        static Toggle ToggleOf(OptionPopup popup, string name)
        {
            return popup.transform.Find(name).GetComponent<Toggle>();
        }

        [Fact]
        public void SettingsChangedInTheOptionsAreKeptAcrossARestart()
        {
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            var popup = Shown<OptionPopup>();
            Assert.True(ToggleOf(popup, "SpecificationLv2").isOn);
            Assert.True(ToggleOf(popup, "DuelMatchedToggle").isOn);

            ToggleOf(popup, "SpecificationLv1").isOn = true;
            ToggleOf(popup, "DuelMatchedToggle").isOn = false;
            Assert.True(GraphicsConfig.IsLowQuality);

            Restart();
            // The graphics module answers what was kept (the duel's effects stay on).
            var query = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = GraphicsConfigModule.ConfigType.Quality };
            Assert.True(query.Query());
            Assert.Equal("LowQuality", query.ConfigValue.Value);
            query = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = GraphicsConfigModule.ConfigType.NoFX };
            Assert.True(query.Query());
            Assert.Equal("False", query.ConfigValue.Value);
            Assert.False(VibrationModule.IsEnabled(VibrationModule.VibrationConfig.Duel));

            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            popup = Shown<OptionPopup>();
            Assert.True(ToggleOf(popup, "SpecificationLv1").isOn);
            Assert.False(ToggleOf(popup, "SpecificationLv2").isOn);
            Assert.False(ToggleOf(popup, "DuelMatchedToggle").isOn);
        }

        [Fact]
        public void TheLanguageChosenRestartsTheGameInIt()
        {
            Assert.Equal(ZenviRen.Localization.Language.English, ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage);
            AsClick(() => new ModalModule.OpenOptionMenu().Dispatch());
            Wait(() => Shown<OptionPopup>() != null);
            Click(Shown<OptionPopup>(), "SelectCountry");
            Wait(() => Shown<SelectLanguagePopup>() != null);

            Shown<SelectLanguagePopup>().transform.Find("Radio_KO").GetComponent<Toggle>().isOn = true;
            Wait(() => Shown<ConfirmCancelPopup>() != null);
            Click(Shown<ConfirmCancelPopup>(), "ConfirmButton");

            RunToMainMenu();
            Assert.Equal(ZenviRen.Localization.Language.Korean, ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage);
        }
    }
}
