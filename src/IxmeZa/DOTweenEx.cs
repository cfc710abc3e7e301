using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace IxmeZa
{
    /// <summary>
    /// Sequence steps and tweens the presentation code builds on. Every step goes onto the
    /// sequence's timeline in the order it is appended.
    /// </summary>
    public static class DOTweenEx
    {
        /// <summary>
        /// The callback runs once the sequence reaches the current end of its timeline.
        /// </summary>
        public static Sequence AppendCallbackFix(this Sequence sequence, TweenCallback callback)
        {
            return sequence.AppendCallback(callback);
        }

        /// <summary>
        /// Steps appended afterwards start interval seconds later; zero or less adds no wait.
        /// </summary>
        public static Sequence AppendIntervalFix(this Sequence sequence, float interval)
        {
            return sequence.AppendInterval(interval);
        }

        /// <summary>
        /// Appends a wait of delay seconds, then the callback, so steps appended one after another
        /// each wait their own delay.
        /// </summary>
        public static Sequence AppendDelayedCallback(this Sequence sequence, float delay, TweenCallback callback)
        {
            return sequence.AppendInterval(delay).AppendCallback(callback);
        }

        /// <summary>
        /// Hands the sequence to build, then returns it.
        /// </summary>
        public static Sequence Also(this Sequence sequence, Action<Sequence> build)
        {
            build(sequence);
            return sequence;
        }

        /// <summary>
        /// Tweens a value from from to to over duration and passes each value to onUpdate. As an
        /// extension, the float it is called on is the start value.
        /// </summary>
        public static Tweener ToFloat(this float from, float to, float duration, Action<float> onUpdate)
        {
            var value = from;
            return DOTween.To(() => value, v =>
            {
                value = v;
                onUpdate(v);
            }, to, duration);
        }

        /// <summary>
        /// Calls action with each index and item, the first at once and each next one interval
        /// seconds after the one before. Killing the returned sequence stops the calls not made yet.
        /// </summary>
        public static Sequence ForeachDelayed<T>(IList<T> items, Action<int, T> action, float interval)
        {
            var sequence = DOTween.Sequence();
            for (var i = 0; i < items.Count; ++i)
            {
                var index = i;
                var item = items[i];
                if (index > 0)
                    sequence.AppendInterval(interval);
                sequence.AppendCallback(() => action(index, item));
            }
            return sequence;
        }

        /// <summary>
        /// Moves the anchored position, z included, to endValue.
        /// </summary>
        public static Tweener DOAnchoredMove(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition3D, v => target.anchoredPosition3D = Snap(v, snapping), endValue, duration).SetTarget(target);
        }

        /// <summary>
        /// Moves the world position's x and z to endValue's x and y; y stays where it is.
        /// </summary>
        public static Tweener DOMoveXZ(this Transform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => new Vector2(target.position.x, target.position.z), v =>
            {
                v = Snap(v, snapping);
                target.position = new Vector3(v.x, target.position.y, v.y);
            }, endValue, duration).SetTarget(target);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}
