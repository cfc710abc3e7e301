/*
 * Reads and writes the text and font of a UI Text or TextMesh through one accessor interface, and
 * fills that text with the translation of a localization key. ChangeToTranslated is the main path:
 * it looks the key up in the English table and then in the effective language, picks the font,
 * rejects translations that use format indexes beyond the stored arguments, applies string.Format
 * with the arguments from SetStringFormatArgs, and writes the result through FontManager.Fix. Each
 * call to text or CreateAccessor looks the components up again; no accessor is cached. A UI Text
 * is checked before a TextMesh, so a UI Text wins when both exist.
 */
using System;
using System.Text.RegularExpressions;
using ZenviRen.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Localization
{
    [AddComponentMenu("")]
    public abstract partial class TextTranslatorBase : TranslatorBase
    {
        public static TextTranslatorBase.ITextAccessor CreateAccessor(UnityEngine.UI.Text text)
        {
            // The value setter for UI Text goes through FontManager.CheckDefaultFont on the
            // component before the text is assigned; the TextMesh accessor below assigns the text
            // directly.
            return new TextAccessor<UnityEngine.UI.Text>(
                text,
                (c, v) => { FontManager.CheckDefaultFont(c).text = v; },
                (c) => { return c.text; },
                (c, v) => { c.font = v; },
                (c) => { return c.font; }
                );
        }
        public static TextTranslatorBase.ITextAccessor CreateAccessor(UnityEngine.TextMesh textMesh)
        {
            return new TextAccessor<UnityEngine.TextMesh>(
                textMesh,
                (c, v) => { c.text = v; },
                (c) => { return c.text; },
                (c, v) => { c.font = v; },
                (c) => { return c.font; }
                );
        }
        /// <summary>
        /// Returns null when the object has neither component, so callers must check the result
        /// before using Value or Font.
        /// </summary>
        public static TextTranslatorBase.ITextAccessor CreateAccessor(UnityEngine.GameObject gobj)
        {
            var text = gobj.GetComponent<UnityEngine.UI.Text>();
            if (text != null)
            {
                return CreateAccessor(text);
            }
            var textMesh = gobj.GetComponent<UnityEngine.TextMesh>();
            if (textMesh != null)
            {
                return CreateAccessor(textMesh);
            }
            return null;
        }

        /// <summary>
        /// Does the same lookup as the GameObject overload, but on this component's own object.
        /// </summary>
        public TextTranslatorBase.ITextAccessor CreateAccessor()
        {
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null)
            {
                return CreateAccessor(text);
            }
            var textMesh = GetComponent<UnityEngine.TextMesh>();
            if (textMesh != null)
            {
                return CreateAccessor(textMesh);
            }
            return null;
        }

        public partial class TextAccessor<T> where T : UnityEngine.Component
        {
            public TextAccessor(
                T component,
                Action<T, string> valueSetter,
                Func<T, string> valueGetter,
                Action<T, UnityEngine.Font> fontSetter,
                Func<T, UnityEngine.Font> fontGetter)
            {
                this.component = component;
                this.valueSetter = valueSetter;
                this.valueGetter = valueGetter;
                this.fontSetter = fontSetter;
                this.fontGetter = fontGetter;
            }

            public UnityEngine.Component Target
            {
                get { return component; }
            }

            public string Value
            {
                set
                {
                    // Null and empty both reach the setter as string.Empty, so the component never
                    // receives a null string.
                    if (value.IsNullOrEmpty())
                    {
                        valueSetter.Invoke(component, string.Empty);
                    }
                    else
                    {
                        valueSetter.Invoke(component, value);
                    }
                }
                get
                {
                    return valueGetter.Invoke(component);
                }
            }

            public UnityEngine.Font Font
            {
                set
                {
                    fontSetter.Invoke(component, value);
                }
                get
                {
                    return fontGetter.Invoke(component);
                }
            }
        }

        protected TextTranslatorBase()
        {
            // Starts with an empty argument array, so ChangeToTranslated skips formatting until
            // SetStringFormatArgs supplies values.
            this.stringFormatArgs = new string[0];
        }

        public string text
        {
            get
            {
                // Returns null when no text component is found; the setter below drops the value
                // in that case.
                TextTranslatorBase.ITextAccessor textAccessor = this.CreateAccessor();
                if (textAccessor == null)
                {
                    return null;
                }
                return textAccessor.Value;
            }
            set
            {
                TextTranslatorBase.ITextAccessor textAccessor = this.CreateAccessor();
                if (textAccessor == null)
                {
                    return;
                }
                textAccessor.Value = value;
            }
        }

        public Language TargetLanguage
        {
            get
            {
                // Before the repository is initialized the language is English, so early calls
                // still get a usable value.
                if (!DB.LocalizationDataRepository.IsInitialized)
                {
                    return Language.English;
                }
                return DB.LocalizationDataRepository.TargetLanguage;
            }
        }

        public void SetStringFormatArgs(params object[] args)
        {
            // A null array clears the stored arguments, so later translations are written without
            // string.Format.
            if (args == null)
            {
                this.stringFormatArgs = new string[0];
                return;
            }
            this.stringFormatArgs = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument is turned into a string when it is stored, so later changes to the
                // passed objects don't reach the text.
                this.stringFormatArgs[i] = Convert.ToString(args[i]);
            }
        }

        public string MakeLocalizationKey()
        {
            // The last part is the hash code of the current text as eight uppercase hex digits; a
            // hash of 0x1A2B gives "00001A2B", so the key changes whenever the text changes.
            return string.Format("Text/{0}/{1}", base.HierarchyName, this.text.GetHashCode().ToString("X08"));
        }

        protected void ChangeToTranslated(string key, TextData textData, Language? forceLanguage = null)
        {
            var textAccesor = CreateAccessor(gameObject);
            if (key.IsNullOrEmpty())
            {
                textAccesor.Value = string.Empty;
                return;
            }
            // The English lookup only checks that the key exists; when it returns null, the method
            // leaves the text and the font as they are.
            string defaultLanguage = DB.LocalizationDataRepository.TranslateText(key, Language.English);
            if (defaultLanguage == null)
            {
                return;
            }
            Language effectiveLanguage = forceLanguage ?? TargetLanguage;
            string translated = DB.LocalizationDataRepository.TranslateText(key, effectiveLanguage);

            UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
            // With no textData the font name is null and is passed to FindFontEnum as null.
            string fontName = textData?.font.name;
            FontEnum fontEnum = FontManager.FindFontEnum(fontName);

            if (text != null)
            {
                // The font is updated here, before the argument check, so a translation rejected
                // below still leaves the font switched to the effective language.
                if (localizationFontSetting)
                {
                    textData.SetText(text, effectiveLanguage);
                }
                else
                {
                    text.font = FontManager.FindFont(fontEnum, effectiveLanguage);
                }
            }
            
            int argsCount = stringFormatArgs.Length;
            if (IsInvalidTextForTranslate(key, translated, argsCount))
            {
                return;
            }

            // When string.Format throws, the error and the raw translation are logged and the
            // unformatted translation is still written below.
            if (stringFormatArgs != null && argsCount > 0)
            {
                try
                {
                    translated = string.Format(
                        KoreanFormatter.CurrentInfo,
                        translated,
                        stringFormatArgs);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Debug.LogWarning(translated);
                }
            }

            textAccesor.Value = FontManager.Fix(translated, fontEnum, effectiveLanguage);
        }

        private bool IsInvalidTextForTranslate(string key, string translated, int argsCount)
        {
            // The pattern flags single-digit placeholders from argsCount+1 to 9. With 2 arguments
            // it becomes \{[3-9]\}, which matches "{3}" through "{9}"; "{0}", "{1}" and "{2}"
            // pass. With 0 arguments it flags "{1}" to "{9}" but not "{0}".
            var matches = Regex.Matches(translated, @"\{[" + (argsCount + 1)  + "-9]\\}");
            // translated에서 stringFormatArgs의 인덱스에 없는 곳을 지정한 경우
            if (matches.Count > 0)
            {
                Debug.LogWarningFormat("translated에서 stringFormatArgs의 불가능한 인덱스에 접근합니다. key:{0}, tranlsated:{1}, args:{2}", key, translated, argsCount);
                return true;
            }
            return false;
        }

        static TextTranslatorBase()
        {
            // ERROR_COLOR is set to magenta, full red and blue with no green.
            ERROR_COLOR = new Color(1f, 0f, 1f);
        }
    }

    [AddComponentMenu("")]
    public class TranslatorBase : UnityEngine.MonoBehaviour
    {
        public string HierarchyName
        {
            get { return this.gameObject.GetHierarchyName(true); }
        }
    }
}
