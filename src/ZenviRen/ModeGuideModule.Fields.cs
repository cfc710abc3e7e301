using ZenviRen.Cutscene;

namespace ZenviRen
{
    internal partial class ModeGuideModule
    {
        /// <summary>
        /// The guide's bubble over its mode button, while the module is registered.
        /// </summary>
        SpeechBubble bubbleInstance;
    }
}
