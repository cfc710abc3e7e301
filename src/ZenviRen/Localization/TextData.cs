using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Localization
{
    /// <summary>
    /// The font settings of a Text for one language.
    /// </summary>
    [Serializable]
    public class TextData
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float lineSpacing;

        public TextData()
        {
        }

        public TextData(Text text)
        {
            font = text.font;
            fontSize = text.fontSize;
            fontStyle = text.fontStyle;
            lineSpacing = text.lineSpacing;
        }

        /// <summary>
        /// A slot that was never set holds no font.
        /// </summary>
        public bool IsEmpty()
        {
            return font == null;
        }

        /// <summary>
        /// Gives the text these settings, with this font's face for the language.
        /// </summary>
        public void SetText(Text text, Language language)
        {
            text.font = FontManager.FindFont(FontManager.FindFontEnum(font.name), language);
            text.fontSize = fontSize;
            text.fontStyle = fontStyle;
            text.lineSpacing = lineSpacing;
        }
    }
}
