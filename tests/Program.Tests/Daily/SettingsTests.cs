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
    /// In the options the user picks the low graphics quality and turns the duel
    /// vibration off; both are kept across a restart (PlayerPrefs) and shown when the options
    /// open again. A language chosen restarts the game in it. A coupon gives its items.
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

        /// <summary>
        /// The options' coupon button (shown on Android) opens the coupon popup; a coupon typed
        /// in gives its items once, then is refused with the reason.
        /// </summary>
        [Fact]
        public void ACouponGivesItsItemsOnce()
        {
            var reasons = new System.Collections.Generic.List<string>();
            GameSystem.Dispatcher.RegisterHandler<ModalModule.OpenDialogueMessage>(m => reasons.Add(m.Description));
            int gems = Money(EvtaRel.MoneyType.Gem);
            for (int i = 0; i < 2; ++i)
            {
                new ModalModule.OpenInputCouponPopup().Dispatch();
                Wait(() => Shown<InputCouponPopup>() != null);
                Shown<InputCouponPopup>().transform.Find("InputField").GetComponent<InputField>().text = "WELCOME2020";
                Click(Shown<InputCouponPopup>(), "Button_OK");
                if (i == 0)
                    Wait(() => Shown<ZenviRen.UI.MailRewardPopup>() != null && Shown<InputCouponPopup>() == null);
            }
            Wait(() => reasons.Count == 1);

            Assert.Equal(gems + 100, Money(EvtaRel.MoneyType.Gem));
            Assert.Equal(ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Coupon/ALREADY_USED"), reasons[0]);
        }
    }
}
