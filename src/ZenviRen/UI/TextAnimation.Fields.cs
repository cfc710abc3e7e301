using DG.Tweening;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class TextAnimation
    {
        /// <summary>
        /// Seconds per character of the text shown.
        /// </summary>
        [SerializeField] float durationPerCharacter = 0.02f;

        /// <summary>
        /// The text as it was before the reveal put its colour markup in.
        /// </summary>
        string originalText;
        Tween tween;
    }
}
