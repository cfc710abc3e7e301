// Stand-in for DOTween's TweenParams: settings kept apart and given to tweens with SetAs.
namespace DG.Tweening
{
    /// <summary>
    /// This stub holds only ease, delay and loops, while DOTween's TweenParams also carries
    /// callbacks, auto-kill, target, update type and other settings.
    /// </summary>
    public class TweenParams
    {
        private Ease? ease;
        private float? delay;
        private int? loops;
        private LoopType loopType;

        public TweenParams SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public TweenParams SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public TweenParams SetLoops(int loops, LoopType? loopType = null)
        {
            this.loops = loops;
            if (loopType.HasValue) this.loopType = loopType.Value;
            return this;
        }

        internal void ApplyTo(Tween t)
        {
            if (ease.HasValue) t.SetEase(ease.Value);
            if (delay.HasValue) t.SetDelay(delay.Value);
            if (loops.HasValue) t.SetLoops(loops.Value, loopType);
        }
    }
}
