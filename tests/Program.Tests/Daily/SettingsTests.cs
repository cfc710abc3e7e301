using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI.Modal;

namespace Program.Tests.Daily
{
    /// <summary>
    /// Job 25: a language chosen in the options restarts the game in it.
    /// </summary>
    public class SettingsTests : DailyTestBase
    {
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

            for (int i = 0; i < 600 && !(GameSystem.IsInitialized && GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.MainMenu); ++i)
                EngineHost.Frame();
            Assert.True(LoginModule.IsLoggedIn);
            Assert.Equal(ZenviRen.Localization.Language.Korean, ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage);
        }
    }
}
