using System;
using UnityEngine;

namespace ZenviRen.Localization
{
    public abstract partial class TextTranslatorBase
    {
        /// <summary>
        /// The string and font of a Text or TextMesh.
        /// </summary>
        public interface ITextAccessor
        {
            UnityEngine.Component Target { get; }
            string Value { get; set; }
            UnityEngine.Font Font { get; set; }
        }

        public partial class TextAccessor<T> : ITextAccessor
        {
            T component;
            Action<T, string> valueSetter;
            Func<T, string> valueGetter;
            Action<T, UnityEngine.Font> fontSetter;
            Func<T, UnityEngine.Font> fontGetter;
        }

        static Color ERROR_COLOR;

        /// <summary>
        /// On: each language's font settings (TextData) are applied; off: only the font's face for
        /// the language.
        /// </summary>
        [SerializeField]
        protected bool localizationFontSetting;

        protected string[] stringFormatArgs;
    }
}
