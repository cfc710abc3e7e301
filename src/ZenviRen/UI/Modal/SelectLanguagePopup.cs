/*
 * Lets the player pick the game language from a set of radio toggles. Awake first builds the set
 * of allowed languages from the LanguageList config entry. It then shows a toggle and attaches a
 * selection listener only for languages in that set. Initialize marks the current language's
 * toggle and opens the popup. Picking another language applies and saves it at once when the
 * LanguageChangeNow config is on; otherwise it asks for confirmation in a dialog and restarts on
 * confirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.UI.Modal.ModalModule;
using static Melvezo.ToyModule;
using IxmeZa;

namespace ZenviRen.UI.Modal
{
	public class SelectLanguagePopup : BasePopup
	{
        [SceneObject("./Background")]           private BackgroundTrigger bgTrigger = null;

		[SceneObject("./Radio_KO")] private Toggle radio_KO = null; 
		[SceneObject("./Radio_EN")] private Toggle radio_EN = null;
		[SceneObject("./Radio_ES")] private Toggle radio_ES = null;
		[SceneObject("./Radio_JP")] private Toggle radio_JP = null;
		[SceneObject("./Radio_CH1")] private Toggle radio_SM = null;
        [SceneObject("./Radio_CH2")] private Toggle radio_TR = null;
		[SceneObject("./Radio_DE")] private Toggle radio_DE = null;
		[SceneObject("./Radio_FR")] private Toggle radio_FR = null;
		[SceneObject("./Radio_TH")] private Toggle radio_TH = null;
		[SceneObject("./Radio_PO")] private Toggle radio_PO = null;

        private bool muteSound = false;
        /// <summary>
        /// Languages offered in this popup, filled by InitializeLanguageList before any toggle is
        /// set up.
        /// </summary>
        private HashSet<Language> languageHashSet = new HashSet<Language>();

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(Close);
            
            // This must run before the SetLanguageToggle calls, which hide every toggle whose
            // language is not in the set.
            InitializeLanguageList();

            SetLanguageToggle(radio_KO, Language.Korean);
            SetLanguageToggle(radio_EN, Language.English);
            SetLanguageToggle(radio_ES, Language.Spanish);
            SetLanguageToggle(radio_JP, Language.Japanese);
            SetLanguageToggle(radio_SM, Language.Simplified_Chinese);
            SetLanguageToggle(radio_TR, Language.Traditional_Chinese);
            
			SetLanguageToggle(radio_DE, Language.German);
            SetLanguageToggle(radio_FR, Language.French);
            SetLanguageToggle(radio_TH, Language.Thai);
            SetLanguageToggle(radio_PO, Language.Portuguese);
        }

        private void SetLanguageToggle(Toggle toggle, Language language)
        {
            // Hidden toggles get no listener, so turning one on through ChangeToggle changes
            // nothing.
            if (languageHashSet.Contains(language))
            {
                toggle.SetActive(true);
                toggle.onValueChanged.AddListener(isOn =>
                {
                    // Only the toggle being turned on triggers a change; the one being turned off
                    // is ignored.
                    if (isOn)
                        ChangeLanguage(language);
                });
            }
            else
                toggle.SetActive(false);
        }
        
        public void Initialize()
        {
            // Setting isOn can raise the toggle's listener. That reaches ChangeLanguage with the
            // current language, which stops at its equality check after playing the click sound.
            ChangeToggle(LocalizationDataRepository.TargetLanguage);
            
            Open();
        }

        private void InitializeLanguageList()
        {
            languageHashSet.Clear();
            
            // Names are split on commas and spaces with empty pieces dropped, and names that do
            // not parse as a Language are skipped. For example, "English, Korean" keeps two
            // languages and shows two toggles.
            if (GameSystem.Config.Contain("LanguageList"))
            {
                var languageList = GameSystem.Config.Get("LanguageList")
                    .Split(new[] {',', ' '}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var language in languageList)
                    if (EnumEx.IsParsable(typeof(Language), language, true))
                        languageHashSet.Add((Language)EnumEx.Parse(typeof(Language), language, true));
            }

            // A missing key, or a list with no valid name, falls back to every language in
            // LanguageEx.Values.
            if (languageHashSet.Count <= 0)
            {
                foreach (var value in LanguageEx.Values)
                    languageHashSet.Add(value);
            }
        }

        private void ChangeLanguage(Language selectLanguage)
        {
            if (muteSound == false)
                SoundModule.PlayUISound(UISound.CheckboxUp);
            
            // Picking the language already in use plays the sound but changes nothing.
            if (LocalizationDataRepository.TargetLanguage == selectLanguage)
                return;

            if (GameSystem.IsConfigOn("LanguageChangeNow") == true)
            {
                LocalizationDataRepository.TargetLanguage = selectLanguage;
                SaveLanguage(selectLanguage);
            }
            else
            {
                var msgDestroy = new OpenDialogueMessage();
                msgDestroy.Description = LocalizationDataRepository.TranslateText($"Text/Description/ChangeLanguage/{selectLanguage.ToString()}");
                msgDestroy.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                msgDestroy.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
                // On confirm the choice is saved before the restart. On cancel the toggle goes
                // back to the language still in use.
                msgDestroy.OnConfirmAction = () =>
                {
                    SaveLanguage(selectLanguage);
                    RestartManager.Restart();
                    LocalizationDataRepository.TargetLanguage = selectLanguage;
                };
                msgDestroy.OnCancelAction = () =>
                {
                    ChangeToggle(LocalizationDataRepository.TargetLanguage);
                };
                msgDestroy.Dispatch();
            }
        }

        private void SaveLanguage(Language language)
        {
            // The language is stored as its integer enum value, so reading it back depends on the
            // enum keeping the same numbers.
            PlayerPrefs.SetInt("TargetLanguage", (int)language);
            PlayerPrefs.Save();

            new SetToyLocale()
            {
                language = language
            }.Dispatch();
        }
        
        private void ChangeToggle(Language language)
        {
            switch (language)
            {
                case Language.Korean:               radio_KO.isOn = true;   break;
                case Language.English:              radio_EN.isOn = true;   break;
                case Language.Spanish:              radio_ES.isOn = true;   break;
                case Language.Japanese:             radio_JP.isOn = true;   break;
                case Language.Simplified_Chinese:   radio_SM.isOn = true;   break;
                case Language.Traditional_Chinese:  radio_TR.isOn = true;   break;
				case Language.German:				radio_DE.isOn = true;   break;
				case Language.French:               radio_FR.isOn = true;   break;
				case Language.Thai:                 radio_TH.isOn = true;   break;
				case Language.Portuguese:           radio_PO.isOn = true;   break;
				// A language without its own toggle falls back to the English toggle.
				default:							radio_EN.isOn = true;   break;
            }
        }
	}
}
