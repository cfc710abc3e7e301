using UnityEngine;
using ZenviRen.Cutscene;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackSpeechBubble
    {
        /// <summary>
        /// The holder with its own canvas, placed at the speaker; the bubble instance sits under
        /// it.
        /// </summary>
        GameObject speechBubbleHolder;
        GameObject gameObject;
        SpeechBubble speechBubble;
    }
}
