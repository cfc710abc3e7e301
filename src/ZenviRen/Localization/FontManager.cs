/*
 * Resolves Unity fonts by FontEnum, language and purpose, and adjusts casing for the comics font.
 * Loaded fonts are cached per FontEnum, and five file names share the Default slot, so that slot
 * holds whichever default font was requested last and is reloaded when a different name is asked
 * for. Until Initialize runs, only the Resources folder is searched and a smaller set of default
 * names is used; afterwards the asset bundle is tried first. A lookup that loads nothing falls
 * back to a dynamic OS font.
 */
using System;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Language = ZenviRen.Localization.Language;
using System.Text.RegularExpressions;

namespace ZenviRen.Localization
{
    public static class FontManager
    {
        /// <summary>
        /// Matches a lone i, optionally followed by a tag, when it starts the text or follows a
        /// quote, bracket, &gt; or whitespace, and is itself followed by a space or apostrophe.
        /// </summary>
        private const string ComicsFont_Regex = "(^[iI](()|([<].+[>]))[ '])|([>\\\"\\'\\(\\[\\{ \\t\\r\\n][iI](()|([<].+[>]))[ '\\t\\r\\n])";

        private static Font errorFont;

        private static Dictionary<FontEnum, Font> fontDictionary = new Dictionary<FontEnum, Font>();

        /// <summary>
        /// Set only by Initialize and never cleared; it switches both the default-name table and
        /// whether LoadFont tries the bundle.
        /// </summary>
        private static bool isAssetBundleLoaded = false;

        static FontManager()
        {
        }

        public static void Initialize()
        {
            // The flag is set before the preload so the preload already uses the bundle's
            // per-language name, e.g. NotoSansCJKjp-Medium for Japanese rather than
            // NotoSansCJKtc-Medium.
            isAssetBundleLoaded = true;
            
            // load once
            GetDefaultFont(LocalizationDataRepository.TargetLanguage);
        }

        /// <summary>
        /// Each case falls back to the OS error font when its lookup returns null; an enum value
        /// with no case gets that font too.
        /// </summary>
        private static Font FindFontInternal(FontEnum fontEnum, Language language)
        {
            switch (fontEnum)
            {
                case FontEnum.AmericanCaptain:
                {
                    return GetFont("American Captain") ?? GetErrorFont();
                }
                case FontEnum.BMDOHYEON:
                {
                    var font = GetOtherEnKrFont(language) ?? GetErrorFont();
                    return font;
                }
                case FontEnum.AnimeAce2:
                {
                    return GetFont("AnimeAce2_reg") ?? GetErrorFont();
                }
                case FontEnum.Default:
                {
                    var font = GetDefaultFont(language) ?? GetErrorFont();
                    return font;
                }
            }

            return GetErrorFont();
        }

        private static Font GetDefaultFont(Language language)
        {
            var name = GetDefaultFontName(language);
            return GetFont(name);
        }

        /// <summary>
        /// Before Initialize, Japanese and Simplified Chinese share the Traditional Chinese CJK
        /// file; afterwards each gets its own file, while Thai and the default case are the same in
        /// both tables.
        /// </summary>
        public static string GetDefaultFontName(Language language)
        {
            // 번들이 로드되지 않았으면 로컬 리소스에 있는 폰트를 사용하도록 한다.
            if (isAssetBundleLoaded == false)
            {
                switch (language)
                {
                    case Language.Korean:
                    case Language.Traditional_Chinese:
                    case Language.Simplified_Chinese:
                    case Language.Japanese:
                    {
                        return "NotoSansCJKtc-Medium";
                    }
                    case Language.Thai:
                    {
                        return "RSU_BOLD";
                    }
                    default:
                    {
                        return "NotoSans-Medium";
                    }
                }
            }

            switch (language)
            {
                case Language.Japanese:
                {
                    return "NotoSansCJKjp-Medium";
                }
                case Language.Simplified_Chinese:
                {
                    return "NotoSansCJKsc-Medium";
                }
                case Language.Traditional_Chinese:
                case Language.Korean:
                {
                    return "NotoSansCJKtc-Medium";
                }
                case Language.Thai:
                {
                    return "RSU_BOLD";
                }
                default:
                {
                    return "NotoSans-Medium";
                }
            }
        }

        private static Font GetOtherEnKrFont(Language language)
        {
            if (language != Language.Korean && language != Language.English)
            {
                // en, ko 폰트만 제공함
                return GetDefaultFont(language);
            }

            return GetFont("BMDOHYEON_ttf");
        }


        /// <summary>
        /// Example: with NotoSans-Medium cached under Default, a request for RSU_BOLD finds a name
        /// mismatch, so RSU_BOLD is loaded and replaces that entry. If a load returns null, null is
        /// returned and the existing entry is left as it was.
        /// </summary>
        private static Font GetFont(string fontName)
        {
            var fontEnum = FindFontEnum(fontName);

            if (fontDictionary.ContainsKey(fontEnum) == false)
            {
                var font = LoadFont(fontName);
                if (font == null)
                {
                    return null;
                }

                fontDictionary.Add(fontEnum, font);
            }
            else
            {
                // 번들이 변경돼서 구버전에서 로드된 폰트라면
                if (fontDictionary[fontEnum].name != fontName)
                {
                    var newFont = LoadFont(fontName);
                    if (newFont == null)
                    {
                        return null;
                    }

                    fontDictionary[fontEnum] = newFont;
                }
            }

            return fontDictionary[fontEnum];
        }

        /// <summary>
        /// Both sources use the path Fonts/ plus the name; the bundle is tried only after
        /// Initialize, and Resources is tried whenever the bundle gives nothing.
        /// </summary>
        private static Font LoadFont(string fontName)
        {
            Font font = null;
            var path = $"Fonts/{fontName}";

            if (isAssetBundleLoaded)
            {
                font = BundleResources.Load<Font>(path);
            }

            if (font == null)
            {
                font = Resources.Load<Font>(path);
            }

            return font;
        }

        /// <summary>
        /// Created once and reused; the first call logs a warning, plus an error when the OS
        /// reports no installed fonts.
        /// </summary>
        private static Font GetErrorFont()
        {
            if (errorFont == null)
            {
                var fonts = Font.GetOSInstalledFontNames();
                if (fonts.Length == 0)
                {
                    Debug.LogError("OS에 설치된 폰트가 없습니다. 뭔가 이상합니다.");
                }

                Debug.LogWarning("Font를 찾을 수 없어서 OS 폰트로 대체됩니다. 글자의 크기와 모양이 이상할 수 있습니다.");
                errorFont = Font.CreateDynamicFontFromOSFont(fonts, 1);
            }

            return errorFont;
        }

        /// <summary>
        /// Only AnimeAce2_reg maps to Comics; every other name, including unknown ones, gives
        /// Other.
        /// </summary>
        public static FontPurpose FindPurpose(string name)
        {
            switch (name)
            {
                case "BMDOHYEON_ttf":
                {
                    return FontPurpose.Other;
                }
                case "AnimeAce2_reg":
                {
                    return FontPurpose.Comics;
                }
            }

            return FontPurpose.Other;
        }

        /// <summary>
        /// 폰트 이름으로 폰트를 찾습니다.
        /// </summary>
        /// <param name="fontName">Font Asset Bundle 내에 접두어 Font/ 를 제외한 폰트명 Ex) NotoSans-Medium </param>
        /// <returns></returns>
        public static Font FindFont(string fontName)
        {
            // The name only selects the enum and the language defaults to English, so
            // FindFont("NotoSansCJKjp-Medium") maps to Default and returns NotoSans-Medium.
            var fontEnum = FindFontEnum(fontName);
            return FindFont(fontEnum);
        }

        public static Font FindFont(FontEnum fontEnum, Language language = Language.English)
        {
            return FindFontInternal(fontEnum, language);
        }

        public static FontEnum FindFontEnum(string fontName)
        {
            switch (fontName)
            {
                case "NotoSansCJKtc-Medium":
                {
                    return FontEnum.Default;
                }
                case "NotoSansCJKsc-Medium":
                {
                    return FontEnum.Default;
                }
                case "NotoSansCJKjp-Medium":
                {
                    return FontEnum.Default;
                }
                case "RSU_BOLD":
                {
                    return FontEnum.Default;
                }
                case "NotoSans-Medium":
                {
                    return FontEnum.Default;
                }
                case "BMDOHYEON_ttf":
                {
                    return FontEnum.BMDOHYEON;
                }
                case "AnimeAce2_reg":
                {
                    return FontEnum.AnimeAce2;
                }
                case "American Captain":
                {
                    return FontEnum.AmericanCaptain;
                }
            }

            return FontEnum.Default;
        }

        public static Font FindFont(Language lang, FontPurpose fontPurpose)
        {
            // Languages other than English and Korean, and Korean with any purpose but Other, get
            // the default font.
            if (lang != Language.English && (lang != Language.Korean || fontPurpose != FontPurpose.Other))
            {
                return FindFontInternal(FontEnum.Default, lang);
            }

            if (fontPurpose == FontPurpose.Comics)
            {
                // 코믹 폰트 용도면 default를 찾는다
                return FindFontInternal(FontEnum.Default, lang);
            }

            // What reaches here is English with a non-Comics purpose or Korean with Other, and
            // both use BMDOHYEON.
            return FindFontInternal(FontEnum.BMDOHYEON, lang);
        }

        /// <summary>
        /// Applies the comics casing fix only for AnimeAce2 and does not look at lang.
        /// </summary>
        public static string Fix(string text, FontEnum fontName, Language? lang = null)
        {
            if (fontName == FontEnum.AnimeAce2)
            {
                return Regex.Replace(text.Replace('I', 'i').Replace('’', '\''),
                                     ComicsFont_Regex,
                                     m => m.Value.ToUpperInvariant());
            }

            return text;
        }

//		행 첫 글자이거나 공백, 따옴표, 괄호류 뒤에 오는 단독 i를 I로 바꾸고
//		어포스트로피도 통일한다.
        public static string Fix(this string text, FontPurpose fontPurpose, Language? lang = null)
        {
            // A null language counts as English, so only English text for a Comics purpose is
            // changed.
            if ((lang ?? Language.English) != Language.English || fontPurpose != FontPurpose.Comics)
            {
                return text;
            }

            return Regex.Replace(text.Replace('I', 'i').Replace('’', '\''),
                                 ComicsFont_Regex,
                                 m => m.Value.ToUpperInvariant());
        }

        public static Text CheckDefaultFont(this Text text)
        {
            if (text == null || text.font == null)
            {
                return text;
            }

            var fontEnum = FindFontEnum(text.font.name);
            // Only BMDOHYEON is replaced, with the target language's version, which outside
            // English and Korean is that language's default font.
            if (fontEnum == FontEnum.BMDOHYEON)
            {
                text.font = FindFontInternal(fontEnum, LocalizationDataRepository.TargetLanguage);
            }

            return text;
        }
    }
}
