using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class CharacterImageGenerater
    {
        RectTransform rectTransform;
        CanvasGroup canvasGroup;
        bool isInitialized;

        /// <summary>
        /// The character and the fx choice last set.
        /// </summary>
        string characterName;
        bool showFxImage;
    }
}
