/*
 * At Start, if the TextTranslator on the same object is enabled, fixes the Text content for the
 * comics font purpose. It then applies the target language's speech bubble template font, style
 * and line spacing. The font size is rescaled relative to the English template.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public class ComicsFontSetter : MonoBehaviour
    {
        private void Start()
        {
            Text text = gameObject.GetComponent<Text>();
            TextTranslator textTranslator = gameObject.GetComponent<TextTranslator>();
            if (textTranslator.enabled)
            {
                Language currentLanguage = LocalizationDataRepository.TargetLanguage;
                FontManager.CheckDefaultFont(text).text = FontManager.Fix(text.text, FontPurpose.Comics, currentLanguage);

                SpeechBubble.FontSetting defaultFont = SpeechBubble.FontSetting.GetTemplate(Language.English);
                SpeechBubble.FontSetting templateFont = SpeechBubble.FontSetting.GetTemplate(currentLanguage);

                text.font = FontManager.FindFont(templateFont.FontEnum, currentLanguage);
                text.fontStyle = templateFont.FontStyle;
                // Scales the authored size by the ratio of the language template size to the
                // English one. For example, an authored size of 30 with a template size of 24 and
                // an English size of 20 gives 30 * 24 / 20 = 36.
                text.fontSize = Convert.ToInt32(text.fontSize * templateFont.FontSize / defaultFont.FontSize);
                text.lineSpacing = templateFont.LineSpacing;
            }
        }
    }
}
