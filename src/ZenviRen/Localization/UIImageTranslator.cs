/*
 * Switches an Image's sprite to the one stored for the current language, using the Language value
 * as an index into the sprites array. The sprite is applied once in Awake and again whenever a
 * ChangeLanguageMessage reaches the handler. The object registers with GameSystem in Start and
 * unregisters in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Localization
{
    [AddComponentMenu("Localization/UI Image Translator")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    public partial class UIImageTranslator : TranslatorBase
    {
        [Handler]
        private void OnChangeLanguage(ChangeLanguageMessage msg)
        {
            ApplyTranslate(msg.language);
        }

        public void ApplyTranslate(Language? forceLanguage = null)
        {
            // English is used until the localization repository is initialized; a forced language
            // overrides both.
            Language effectiveLanguage = Language.English;
            if (ZenviRen.Data.DB.LocalizationDataRepository.IsInitialized)
            {
                effectiveLanguage = ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage;
            }
                
            Language target = forceLanguage ?? effectiveLanguage;

            // When the array is null or too short for the language's index, the current sprite
            // stays as it is.
            if (this.sprites != null && this.sprites.Length > (int)target)
            {
                if (this.image == null)
                {
                    this.image = GetComponent<Image>();
                }
                this.image.sprite = this.sprites[(int)target];
            }
        }

        void Awake()
        {
            this.image = GetComponent<Image>();
            ApplyTranslate();
        }

        void Start()
        {
            GameSystem.RegisterObject(this);
        }

        void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }   
        }

        void Reset()
        {
            // Fills every language slot with the Image's current sprite, so a new component starts
            // out showing the same sprite in every language.
            Sprite sprite = GetComponent<Image>().sprite;
            this.sprites = new Sprite[LanguageEx.Count];
            foreach (var language in LanguageEx.Values)
            {
                this.sprites[(int) language] = sprite;
            }
        }
    }
}
