using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackSpeechBubbleCanvas
    {
        /// <summary>
        /// The canvas object the bubbles are laid out in.
        /// </summary>
        private GameObject container;
    }
}
