using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Localization
{
    public partial class UIImageTranslator
    {
        /// <summary>
        /// The sprite for each language, by Language value.
        /// </summary>
        [SerializeField]
        Sprite[] sprites;

        Image image;
    }
}
