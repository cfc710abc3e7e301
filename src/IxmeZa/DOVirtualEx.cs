using DG.Tweening;

namespace IxmeZa
{
    public static class DOVirtualEx
    {
        /// <summary>
        /// Calls callback once delay seconds have passed, as a sequence that can be killed before
        /// then. As with DOVirtual.DelayedCall, the delay is real time unless ignoreTimeScale is
        /// false.
        /// </summary>
        public static Sequence DelayedCallFix(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendDelayedCallback(delay, callback).SetUpdate(ignoreTimeScale);
        }
    }
}
