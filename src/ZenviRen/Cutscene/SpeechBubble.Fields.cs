using Melvezo;
using NHyphenator;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.Cutscene
{
    public partial class SpeechBubble
    {
        /// <summary>
        /// The text shrinks down to this size before the bubble grows instead.
        /// </summary>
        const int MIN_FONT_SIZE = 10;
        /// <summary>
        /// Words longer than this may be hyphenated.
        /// </summary>
        const int MIN_WORD_LENGTH = 6;

        /// <summary>
        /// Holds one child per SpeechBubbleType, named after it, each with its "Tail" image.
        /// </summary>
        [SerializeField] RectTransform backgroundTransform;
        [SerializeField] Text text;

        /// <summary>
        /// The bubble's shape, read pixel by pixel to fit the text inside.
        /// </summary>
        Texture2D bubbleTexture;
        Image tailImage;
        string[] tokens;
        Hyphenator hyphenator;

        partial class TextInfo
        {
            float[] characterWidths;
        }

        /// <summary>
        /// The font of the bubble's text in a language.
        /// </summary>
        public partial struct FontSetting
        {
            static readonly EnumDictionary<Language, FontSetting> TEMPLATES;

            public FontEnum FontEnum;
            public FontStyle FontStyle;
            public int FontSize;
            public float LineSpacing;
        }
    }
}
