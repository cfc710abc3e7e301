// Stand-in for DOTween's Sequence: tweens, intervals and callbacks laid out on one timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public int order;
            public float End { get { return tween == null ? start : start + tween.SpanInSequence; } }
        }

        private readonly List<Item> items = new List<Item>();
        private int nextOrder;
        private float lastTweenStart;
        private float lastLocal = -1f;
        private int lastLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        /// <summary>
        /// Items can still be added after the sequence has started here, whereas DOTween refuses
        /// additions once a sequence is locked at startup.
        /// </summary>
        internal void AddTween(float at, Tween tween)
        {
            if (tween == null || tween == this || tween.parent != null) return;
            DOTween.Detach(tween);
            tween.parent = this;
            if (tween.IsInfinite) tween.loops = 1;
            AddItem(new Item { start = at, tween = tween });
            lastTweenStart = at;
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            if (callback == null) return;
            AddItem(new Item { start = at, callback = callback });
        }

        internal float LastTweenStart { get { return lastTweenStart; } }

        // Moves everything already laid out later by the given time (Prepend).
        internal void Shift(float by)
        {
            foreach (var item in items) item.start += by;
            lastTweenStart += by;
            duration += by;
        }

        internal void Extend(float to)
        {
            if (to > duration) duration = to;
        }

        private void AddItem(Item item)
        {
            item.order = nextOrder++;
            int index = items.Count;
            while (index > 0 && items[index - 1].start > item.start) index--;
            items.Insert(index, item);
            Extend(item.End);
        }

        internal override bool Startup()
        {
            foreach (var item in items) Extend(item.End);
            return true;
        }

        internal override void Render(int loopIndex, float loopPosition)
        {
            float local = EasedProgress(loopIndex, loopPosition) * duration;
            if (loopIndex > lastLoop)
            {
                bool previousBackward = loopType == LoopType.Yoyo && (lastLoop & 1) == 1;
                RenderTimeline(lastLocal, previousBackward ? 0f : duration);
                if (isKilled) return;
                if (loopType == LoopType.Restart)
                {
                    RenderTimeline(duration, -1f);
                    lastLocal = -1f;
                }
                else
                {
                    lastLocal = previousBackward ? -1f : duration;
                }
            }
            else if (loopIndex < lastLoop)
            {
                RenderTimeline(lastLocal, -1f);
                lastLocal = -1f;
            }
            lastLoop = loopIndex;
            RenderTimeline(lastLocal, local);
            lastLocal = local;
        }

        // Draws the children between two local times: forward fires the callbacks passed,
        // backward puts the children that were reached back towards their start.
        private void RenderTimeline(float from, float to)
        {
            if (to >= from)
            {
                for (int i = 0; i < items.Count && !isKilled; i++)
                {
                    var item = items[i];
                    if (item.callback != null)
                    {
                        if (item.start > from && item.start <= to) Invoke(item.callback);
                        continue;
                    }
                    if (item.start > to) continue;
                    if (from >= 0f && item.End <= from && item.tween.isComplete) continue;
                    GotoChild(item.tween, to - item.start);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && !isKilled; i--)
                {
                    var item = items[i];
                    if (item.callback != null || item.start > from || item.End < to) continue;
                    GotoChild(item.tween, to - item.start);
                }
            }
        }

        private static void GotoChild(Tween child, float position)
        {
            if (child.isKilled) return;
            if (position < child.delay)
            {
                if (child.startupDone && (child.fullPosition > 0f || child.isComplete)) child.GotoPosition(0f, true);
                return;
            }
            child.GotoPosition(position - child.delay, true);
        }

        internal override void RewindInternal(bool includeDelay)
        {
            if (startupDone && lastLocal > -1f) RenderTimeline(lastLocal, -1f);
            lastLocal = -1f;
            lastLoop = 0;
            ResetPosition(includeDelay);
        }

        internal void KillChildren()
        {
            foreach (var item in items)
            {
                if (item.tween == null) continue;
                item.tween.isKilled = true;
                item.tween.isPlaying = false;
                if (item.tween is Sequence nested) nested.KillChildren();
            }
        }
    }
}
