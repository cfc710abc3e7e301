// Stand-in for DOTween's TweenExtensions: controlling a tween and asking about its state.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            DOTween.KillInternal(t, complete);
        }

        public static void Complete(this Tween t)
        {
            if (t == null || t.isKilled || t.parent != null || t.IsInfinite) return;
            t.delayComplete = true;
            t.elapsedDelay = t.delay;
            if (!t.isComplete) t.GotoPosition(t.FullDuration, false);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || t.isKilled || !t.isPlaying) return t;
            t.isPlaying = false;
            return t;
        }

        // Resumes a paused tween (OnPlay is called again once it has started).
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || t.isKilled || t.isPlaying || t.isComplete) return t;
            t.isPlaying = true;
            if (t.playedOnce) Tween.Invoke(t.onPlay);
            return t;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.isKilled) return;
            t.isPlaying = false;
            t.RewindInternal(includeDelay);
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || t.isKilled) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.RewindInternal(includeDelay);
            t.isPlaying = true;
            if (t.playedOnce) Tween.Invoke(t.onPlay);
        }

        // Jumps to a position (delay excluded; beyond the end it stops at the end).
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || t.isKilled) return;
            t.delayComplete = true;
            t.elapsedDelay = t.delay;
            t.isPlaying = andPlay;
            t.GotoPosition(to, true);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && !t.isKilled;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.isKilled && t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && !t.isKilled && t.isComplete;
        }

        public static int Loops(this Tween t)
        {
            return t == null || t.isKilled ? 0 : t.loops;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || t.isKilled) return 0f;
            if (includeLoops) return t.fullPosition;
            return t.isComplete ? t.duration : t.fullPosition - t.completedLoops * t.duration;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || t.isKilled) return 0f;
            if (includeLoops)
            {
                if (t.IsInfinite) return 0f;
                return t.FullDuration > 0f ? t.fullPosition / t.FullDuration : (t.isComplete ? 1f : 0f);
            }
            return t.duration > 0f ? Elapsed(t, false) / t.duration : (t.isComplete ? 1f : 0f);
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }

        public static Tweener ChangeStartValue(this Tweener t, object newStartValue, float newDuration = -1f)
        {
            if (t == null || t.isKilled) return t;
            // This stub only stores the new start value and, when given, the new duration, while
            // DOTween's ChangeStartValue also rewinds the tween without pausing it.
            t.ChangeStart(newStartValue);
            if (newDuration > 0f) t.duration = newDuration;
            return t;
        }

        private sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            private readonly Tween tween;
            public WaitForTweenCompletion(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return tween != null && !tween.isKilled && !tween.isComplete; } }
        }
    }
}
