// Stand-in for DOTween's Tween: the timeline (delay, loops, ease), play state and callbacks.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        public float timeScale = 1f;

        internal Sequence parent;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;

        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        internal bool startupDone;
        internal bool playedOnce;
        internal bool delayComplete;
        internal float elapsedDelay;
        internal float fullPosition;
        internal int completedLoops;

        internal TweenCallback onStart;
        internal TweenCallback onPlay;
        internal TweenCallback onUpdate;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool IsInfinite { get { return loops < 0; } }

        // The whole span of the tween, without its delay.
        internal float FullDuration { get { return IsInfinite ? float.PositiveInfinity : duration * loops; } }

        // The span the tween takes inside a sequence: its delay and its loops (infinite loops count once).
        internal float SpanInSequence { get { return delay + duration * (IsInfinite ? 1 : loops); } }

        // Captures the start values; false when the target is gone.
        internal abstract bool Startup();

        // Draws the tween at a position inside one loop (0..duration), loop index given.
        internal abstract void Render(int loopIndex, float loopPosition);

        // Advances a tween that the manager owns by one frame.
        internal void Advance(float deltaTime)
        {
            if (isKilled || !isPlaying) return;
            deltaTime *= timeScale;
            if (!delayComplete)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            GotoPosition(fullPosition + deltaTime, true);
        }

        // Moves the tween to a position (without delay) and fires the callbacks that it passes.
        internal void GotoPosition(float to, bool fireUpdate)
        {
            if (isKilled) return;
            if (to < 0f) to = 0f;
            float full = FullDuration;
            if (to > full) to = full;

            if (!startupDone)
            {
                if (!Startup())
                {
                    Drop();
                    return;
                }
                startupDone = true;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Invoke(onPlay);
                if (isKilled) return;
                Invoke(onStart);
                if (isKilled) return;
            }

            float from = fullPosition;
            int oldCompleted = completedLoops;
            bool wasComplete = isComplete;
            int loopIndex;
            float loopPosition;
            int newCompleted;
            bool reachedEnd = !IsInfinite && to >= full;
            if (reachedEnd)
            {
                loopIndex = Math.Max(loops - 1, 0);
                loopPosition = duration;
                newCompleted = loops;
            }
            else if (duration <= 0f)
            {
                loopIndex = 0;
                loopPosition = 0f;
                newCompleted = 0;
            }
            else
            {
                loopIndex = (int)Math.Floor(to / duration);
                loopPosition = to - loopIndex * duration;
                newCompleted = loopIndex;
            }

            fullPosition = to;
            completedLoops = newCompleted;
            isComplete = reachedEnd;

            if (!SafeRender(loopIndex, loopPosition)) return;

            if (fireUpdate)
            {
                Invoke(onUpdate);
                if (isKilled) return;
            }
            for (int i = oldCompleted; i < newCompleted && to > from; i++)
            {
                Invoke(onStepComplete);
                if (isKilled) return;
            }
            if (isComplete && !wasComplete)
            {
                if (parent == null) isPlaying = false;
                Invoke(onComplete);
                if (isKilled) return;
                if (autoKill && parent == null) DOTween.KillInternal(this, false);
            }
        }

        internal bool SafeRender(int loopIndex, float loopPosition)
        {
            if (DOTween.IsDestroyedTarget(target))
            {
                Drop();
                return false;
            }
            try
            {
                Render(loopIndex, loopPosition);
                return true;
            }
            catch (Exception e)
            {
                LogCaught("setting its value", e);
                Drop();
                return false;
            }
        }

        // Stops a tween that can't go on (its target is gone); one inside a sequence stops alone.
        private void Drop()
        {
            if (parent == null)
            {
                DOTween.KillInternal(this, false);
                return;
            }
            isKilled = true;
            isPlaying = false;
        }

        // Eased progress (0..1) of a loop, mirrored on the backward loops of a Yoyo.
        internal float EasedProgress(int loopIndex, float loopPosition)
        {
            float t = duration > 0f ? loopPosition / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
            return EaseManager.Evaluate(ease, t);
        }

        // Puts the tween back at its start (used by Rewind, Restart and by sequences looping).
        internal virtual void RewindInternal(bool includeDelay)
        {
            if (startupDone && (fullPosition > 0f || isComplete))
            {
                fullPosition = 0f;
                completedLoops = 0;
                SafeRender(0, 0f);
            }
            ResetPosition(includeDelay);
        }

        internal void ResetPosition(bool includeDelay)
        {
            fullPosition = 0f;
            completedLoops = 0;
            isComplete = false;
            if (includeDelay)
            {
                elapsedDelay = 0f;
                delayComplete = false;
            }
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                LogCaught("a callback", e);
            }
        }

        // DOTween's safe mode, on by default: what a tween's setter or callback throws stays inside
        // the tween and is logged as a warning.
        static void LogCaught(string what, Exception e)
        {
            UnityEngine.Debug.LogWarning("DOTween safe mode caught what a tween threw in " + what + ": " + e);
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ChangeStart(object newStartValue);
    }
}
