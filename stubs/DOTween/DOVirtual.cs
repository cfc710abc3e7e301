// Stand-in for DOTween's DOVirtual: tweens that drive no object.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        // Calls back after the delay; ignoreTimeScale counts real time.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var sequence = DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
            sequence.isIndependentUpdate = ignoreTimeScale;
            return sequence;
        }
    }
}
