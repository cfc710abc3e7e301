/*
 * Keeps per-language text settings for a UI Text. fontData has one TextData slot per Language
 * value, indexed by the enum's int value. GetTextData falls back to DefaultTextData, the Text's
 * own settings captured at Awake, when a slot is null or empty. ApplyTranslate hands the chosen
 * data and key to ChangeToTranslated, once on the first enable and again on each
 * ChangeLanguageMessage while enabled. Awake initializes GameSystem if needed and registers for
 * messages, and OnDestroy unregisters only while GameSystem is still initialized.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Localization
{
    /// <summary>
    /// 해당 코드는 각 언어마다 폰트데이터를 별도로 세팅합니다.
    /// </summary>
    [AddComponentMenu("Localization/Text Translator")]
    [DisallowMultipleComponent]
    public partial class TextTranslator : TextTranslatorBase
    {
        public TextTranslator()
        {
            // Starts with one slot per language. CheckFontDataSize regrows the array if a language
            // index falls outside it.
            fontData = new TextData[LanguageEx.Count];
        }
        public string Key { get { return key; } }
        /// <summary>
        /// 초기값을 반환한다.
        /// </summary>
        public TextData DefaultTextData
        {
            get
            {
                // The default is taken again from the Text whenever it is unset or empty, so a
                // null captured without a Text is retried on each access.
                if (defaultTextData == null || defaultTextData.IsEmpty())
                {
                    defaultTextData = GetCurrentTextData();
                }
                return defaultTextData;
            }
        }

        /// <summary>
        /// 컴포넌트의 현재값을 TextData로 리턴한다.
        /// </summary>
        /// <returns></returns>
        TextData GetCurrentTextData()
        {
            var text = GetComponent<Text>();
            // Without a Text component this returns null, and DefaultTextData and GetTextData can
            // then return null as well.
            if (text == null)
                return null;

            var data = new TextData(text);
            return data;
        }

        /// <summary>
        /// 해당 언어의 폰트데이터를 가져온다.
        /// 없으면 초기값을 반환한다.
        /// </summary>
        /// <param name="forceLanguage"></param>
        /// <returns></returns>
        public TextData GetTextData(Language? forceLanguage = null)
        {
            // An explicit language overrides TargetLanguage.
            Language language = forceLanguage ?? TargetLanguage;
            CheckFontDataSize(language);

            if (!ContainTextData(language))
            {
                return DefaultTextData;
            }

            return fontData[(int)language];
        }
        /// <summary>
        /// 해당 언어의 폰트데이터를 세팅한다.
        /// </summary>
        /// <param name="language"></param>
        /// <param name="textData"></param>
        public void SetTextData(Language language, TextData textData)
        {
            CheckFontDataSize(language);
            fontData[(int)language] = textData;
        }
        /// <summary>
        /// 해당 언어의 폰트데이터를 제거한다.
        /// </summary>
        /// <param name="language"></param>
        public void RemoveTextData(Language language)
        {
            CheckFontDataSize(language);
            fontData[(int)language] = null;
        }
        /// <summary>
        /// 해당 언어의 폰트데이터가 존재하는지 체크한다.
        /// </summary>
        /// <param name="language"></param>
        public bool ContainTextData(Language language)
        {
            CheckFontDataSize(language);
            // A null slot and an empty slot both count as absent, so storing an empty TextData
            // makes lookups fall back to the default.
            if(fontData[(int)language] != null && ! fontData[(int)language].IsEmpty())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 해당 언어의 폰트데이터 사이즈가 부족하면 배열을 늘린다.
        /// </summary>
        /// <param name="language"></param>
        void CheckFontDataSize(Language language)
        {
            // The new array has LanguageEx.Count slots and keeps the old entries that fit: an old
            // length of 2 and language 3 with a count of 5 gives 5 slots with 0 and 1 copied.
            if (fontData.Length <= (int)language)
            {
                var newFontData = new TextData[LanguageEx.Count];
                for (int i = 0; i < fontData.Length; i++)
                {
                    if (i < newFontData.Length)
                        newFontData[i] = fontData[i];
                }

                fontData = newFontData;
            }
        }

        /// <summary>
        /// 컴포넌트에 언어에 맞는 폰트데이터를 적용한다.
        /// </summary>
        /// <param name="forceLanguage"></param>
        public void ApplyTranslate(Language? forceLanguage = null)
        {
            var textData = GetTextData(forceLanguage);
            ChangeToTranslated(key, textData, forceLanguage);
        }

        public void ApplyTranslateWithOutFontData(Language? forceLanguage = null)
        {
            // Uses the Text's current settings instead of any stored per-language data.
            var textData = GetCurrentTextData();
            ChangeToTranslated(key, textData, forceLanguage);
        }

        #region Unity Callback
        void Awake()
        {
            if (!GameSystem.IsInitialized)
            {
                // Initializes GameSystem if nothing has done so yet, so that RegisterObject below
                // has a system to register with.
                GameSystem.Initialize();
            }

            // The default is captured here, before any translation changes the Text.
            defaultTextData = GetCurrentTextData();

            GameSystem.RegisterObject(this);
        }

        /// <summary>
        /// Component를 활성화 시킬 때 불리는 함수.
        /// 가장 최초로 언어 변경사항을 현재 기기 언어 값으로 체크.
        /// </summary>
        void OnEnable()
        {
            // The flag limits this to the first enable. Later language changes arrive through
            // OnChangeLanguage.
            if (!isAppliedOnEnable)
            {
                isAppliedOnEnable = true;
                ApplyTranslate();
            }

            var translators = GetComponents<TextTranslator>();
            if (translators.Length > 1)
            {
                Debug.LogWarning("TextTranslator is DisallowMultipleComponent : " + HierarchyName);
            }
        }

        void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        [Handler]        
        void OnChangeLanguage(ChangeLanguageMessage msg)
        {
            // A disabled translator ignores the message and keeps its previous language.
            if (enabled)
            {
                language = msg.language;
                ApplyTranslate();
            }
        }

        #endregion


        public void SetTextTranslator(Text text, string localizeKey, params object[] args)
        {
            // Rebinds this translator to a new key and format arguments and applies them at once
            // in the target language.
            key = localizeKey;
            language = TargetLanguage;
            SetStringFormatArgs(args);
            TextData textData = GetTextData();
            ChangeToTranslated(localizeKey, textData);
        }
    }
}
