using UnityEngine;

namespace ZenviRen.Localization
{
    public partial class TextTranslator
    {
        [SerializeField]
        string key;

        /// <summary>
        /// The language last applied from ChangeLanguageMessage.
        /// </summary>
        [SerializeField]
        Language language;

        /// <summary>
        /// Font settings by Language value.
        /// </summary>
        [SerializeField]
        TextData[] fontData;

        TextData defaultTextData;
        bool isAppliedOnEnable;
    }
}
