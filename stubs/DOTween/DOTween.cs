// Stand-in for DOTween's DOTween class: makes tweens and keeps the running ones, which a hidden manager object advances every frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent manager;

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatPlugin());
            Register(tween);
            return tween;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Register(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, new IntPlugin()));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Register(new TweenerCore<Vector2, Vector2, NoOptions>(getter, setter, endValue, duration, new Vector2Plugin()));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Register(new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, new Vector3Plugin()));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Register(new TweenerCore<Color, Color, NoOptions>(getter, setter, endValue, duration, new ColorPlugin()));
        }

        // Tweens only the alpha of a color.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var end = new Color(0f, 0f, 0f, endValue);
            return Register(new TweenerCore<Color, Color, NoOptions>(getter, setter, end, duration, new ColorPlugin(true)));
        }

        // Shakes a Vector3 value around its start and brings it back there.
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength,
            int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var strengths = new Vector3(strength, strength, strength);
            return Register(Shakes.Shake(getter, setter, duration, strengths, vibrato, randomness, snapping, fadeOut));
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var tween in tweens)
            {
                if (tween.isKilled || !Matches(tween, targetOrId)) continue;
                if (!alsoCheckIfIsPlaying || tween.isPlaying) return true;
            }
            return false;
        }

        // Kills every tween, without callbacks; destroy also removes the manager object.
        public static void Clear(bool destroy = false)
        {
            foreach (var tween in tweens.ToArray())
            {
                tween.isKilled = true;
                tween.isPlaying = false;
                if (tween is Sequence sequence) sequence.KillChildren();
            }
            tweens.Clear();
            if (destroy && manager != null)
            {
                Object.Destroy(manager.gameObject);
                manager = null;
            }
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            int count = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.isKilled || !Matches(tween, targetOrId)) continue;
                KillInternal(tween, complete);
                count++;
            }
            return count;
        }

        internal static int TogglePause(object targetOrId)
        {
            int count = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.isKilled || !Matches(tween, targetOrId)) continue;
                if (tween.isPlaying) TweenExtensions.Pause(tween); else TweenExtensions.Play(tween);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Only the tween's target is compared here, whereas DOTween also matches a tween whose id
        /// equals targetOrId.
        /// </summary>
        private static bool Matches(Tween tween, object targetOrId)
        {
            return targetOrId != null && Equals(tween.target, targetOrId);
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            EnsureManager();
            tweens.Add(tween);
            return tween;
        }

        // A tween that a sequence takes over is no longer advanced on its own.
        internal static void Detach(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static void KillInternal(Tween tween, bool complete)
        {
            if (tween == null || tween.isKilled) return;
            if (tween.parent != null) return;
            if (complete && !tween.isComplete && !tween.IsInfinite) tween.GotoPosition(tween.FullDuration, false);
            if (tween.isKilled) return;
            tween.isKilled = true;
            tween.isPlaying = false;
            tweens.Remove(tween);
            if (tween is Sequence sequence) sequence.KillChildren();
            Tween.Invoke(tween.onKill);
        }

        // A Unity object that the tween works on was destroyed.
        internal static bool IsDestroyedTarget(object target)
        {
            var unityObject = target as Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }

        private static void EnsureManager()
        {
            if (manager != null) return;
            tweens.Clear();
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            manager = go.AddComponent<DOTweenComponent>();
        }

        /// <summary>
        /// Every tween is advanced from Update here, while DOTween can also run tweens in
        /// LateUpdate or FixedUpdate, as set per tween.
        /// </summary>
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.isKilled) continue;
                tween.Advance(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }

        internal static void OnManagerDestroyed(DOTweenComponent component)
        {
            if (!ReferenceEquals(manager, component)) return;
            manager = null;
            Clear();
        }
    }

    // The hidden object that advances the tweens every frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void OnDestroy()
        {
            DOTween.OnManagerDestroyed(this);
        }
    }
}
