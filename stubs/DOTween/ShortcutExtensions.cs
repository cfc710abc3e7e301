// Stand-in for DOTween's ShortcutExtensions: tweens of Transform, Camera and Material values.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static T On<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return DOTween.Register(tween);
        }

        private static Tweener Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, new Vector3Plugin(snapping)).On(target);
        }

        private static Tweener AxisTween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, float, NoOptions>(getter, setter, endValue, duration, new AxisPlugin(axis, snapping)).On(target);
        }

        private static Tweener ShakeTween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return Shakes.Shake(getter, setter, duration, strength, vibrato, randomness, snapping, fadeOut).On(target);
        }

        // Transform position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.position, v => target.position = v, 2, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration, snapping);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var sequence = Shakes.Jump(() => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);
            sequence.target = target;
            return sequence;
        }

        // Transform scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        // Transform rotation

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Quaternion, Vector3, NoOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, new EulerPlugin(mode)).On(target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Quaternion, Vector3, NoOptions>(() => target.localRotation, q => target.localRotation = q, endValue, duration, new EulerPlugin(mode)).On(target);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, new QuaternionPlugin()).On(target);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.localRotation, q => target.localRotation = q, endValue, duration, new QuaternionPlugin()).On(target);
        }

        // Transform shakes

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return ShakeTween(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return ShakeTween(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato, randomness, false, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return ShakeTween(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, randomness, false, fadeOut);
        }

        // Camera

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return new TweenerCore<float, float, NoOptions>(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, new FloatPlugin()).On(target);
        }

        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform t = target.transform;
            return ShakeTween(target, () => t.localEulerAngles, v => t.localEulerAngles = v, duration, strength, vibrato, randomness, false, fadeOut);
        }

        // Material

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            // This stub tweens whatever property name it is given, while DOTween first checks
            // target.HasProperty and, when the material lacks that property, logs a warning and
            // returns null instead of a tween.
            return new TweenerCore<float, float, NoOptions>(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, new FloatPlugin()).On(target);
        }

        // Control of the tweens that work on a target

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOTogglePause(this Component target)
        {
            return DOTween.TogglePause(target);
        }
    }
}
