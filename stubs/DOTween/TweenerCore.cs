// Stand-in for DOTween's TweenerCore: a tweener that moves a value through a getter/setter pair.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 startValue;
        internal T2 endValue;
        internal T2 changeValue;

        internal readonly TweenPlugin<T1, T2> plugin;
        private bool hasStartValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            this.plugin = plugin;
        }

        internal override bool Startup()
        {
            if (DOTween.IsDestroyedTarget(target)) return false;
            if (!hasStartValue) startValue = plugin.FromValue(getter());
            if (isRelative) endValue = plugin.Add(startValue, endValue);
            changeValue = plugin.Subtract(endValue, startValue);
            return true;
        }

        internal override void Render(int loopIndex, float loopPosition)
        {
            float eased = EasedProgress(loopIndex, loopPosition);
            setter(plugin.ToValue(plugin.Evaluate(startValue, changeValue, eased), getter));
        }

        internal override void ChangeStart(object newStartValue)
        {
            startValue = plugin.FromObject(newStartValue);
            hasStartValue = true;
            if (startupDone) changeValue = plugin.Subtract(endValue, startValue);
        }
    }

    // How a tweener reads, mixes and writes one kind of value.
    internal abstract class TweenPlugin<T1, T2>
    {
        public abstract T2 FromValue(T1 value);
        public abstract T1 ToValue(T2 value, DOGetter<T1> getter);
        public abstract T2 Add(T2 a, T2 b);
        public abstract T2 Subtract(T2 a, T2 b);
        public abstract T2 Evaluate(T2 start, T2 change, float eased);
        /// <summary>
        /// A start value of another type throws an InvalidCastException in this stub, while
        /// DOTween's ChangeStartValue logs a warning and leaves the start value as it was.
        /// </summary>
        public virtual T2 FromObject(object value) { return (T2)value; }
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float>
    {
        private readonly bool snapping;
        public FloatPlugin(bool snapping = false) { this.snapping = snapping; }
        public override float FromValue(float value) { return value; }
        public override float ToValue(float value, DOGetter<float> getter) { return snapping ? (float)Math.Round(value) : value; }
        public override float Add(float a, float b) { return a + b; }
        public override float Subtract(float a, float b) { return a - b; }
        public override float Evaluate(float start, float change, float eased) { return start + change * eased; }
        /// <summary>
        /// Any number that converts to float is accepted here, for example an int 3 becomes 3f,
        /// while DOTween accepts only a value of the tween's own type and warns on any other.
        /// </summary>
        public override float FromObject(object value) { return Convert.ToSingle(value); }
    }

    internal sealed class IntPlugin : TweenPlugin<int, int>
    {
        public override int FromValue(int value) { return value; }
        public override int ToValue(int value, DOGetter<int> getter) { return value; }
        public override int Add(int a, int b) { return a + b; }
        public override int Subtract(int a, int b) { return a - b; }
        public override int Evaluate(int start, int change, float eased) { return (int)Math.Round(start + change * (double)eased); }
        public override int FromObject(object value) { return Convert.ToInt32(value); }
    }

    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2>
    {
        private readonly bool snapping;
        public Vector2Plugin(bool snapping = false) { this.snapping = snapping; }
        public override Vector2 FromValue(Vector2 value) { return value; }
        public override Vector2 ToValue(Vector2 value, DOGetter<Vector2> getter)
        {
            return snapping ? new Vector2((float)Math.Round(value.x), (float)Math.Round(value.y)) : value;
        }
        public override Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public override Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
        public override Vector2 Evaluate(Vector2 start, Vector2 change, float eased) { return start + change * eased; }
    }

    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3>
    {
        private readonly bool snapping;
        public Vector3Plugin(bool snapping = false) { this.snapping = snapping; }
        public override Vector3 FromValue(Vector3 value) { return value; }
        public override Vector3 ToValue(Vector3 value, DOGetter<Vector3> getter)
        {
            return snapping ? new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z)) : value;
        }
        public override Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        public override Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
        public override Vector3 Evaluate(Vector3 start, Vector3 change, float eased) { return start + change * eased; }
    }

    // One axis of a Vector3 (DOMoveX, DOLocalMoveY, DOScaleX...): the other axes stay as they are.
    internal sealed class AxisPlugin : TweenPlugin<Vector3, float>
    {
        private readonly int axis;
        private readonly bool snapping;
        public AxisPlugin(int axis, bool snapping = false) { this.axis = axis; this.snapping = snapping; }
        public override float FromValue(Vector3 value) { return value[axis]; }
        public override Vector3 ToValue(float value, DOGetter<Vector3> getter)
        {
            Vector3 v = getter();
            v[axis] = snapping ? (float)Math.Round(value) : value;
            return v;
        }
        public override float Add(float a, float b) { return a + b; }
        public override float Subtract(float a, float b) { return a - b; }
        public override float Evaluate(float start, float change, float eased) { return start + change * eased; }
        public override float FromObject(object value) { return Convert.ToSingle(value); }
    }

    // One axis of a Vector2 (DOAnchorPosX, DOAnchorPosY).
    internal sealed class Axis2Plugin : TweenPlugin<Vector2, float>
    {
        private readonly int axis;
        private readonly bool snapping;
        public Axis2Plugin(int axis, bool snapping = false) { this.axis = axis; this.snapping = snapping; }
        public override float FromValue(Vector2 value) { return axis == 0 ? value.x : value.y; }
        public override Vector2 ToValue(float value, DOGetter<Vector2> getter)
        {
            Vector2 v = getter();
            if (snapping) value = (float)Math.Round(value);
            if (axis == 0) v.x = value; else v.y = value;
            return v;
        }
        public override float Add(float a, float b) { return a + b; }
        public override float Subtract(float a, float b) { return a - b; }
        public override float Evaluate(float start, float change, float eased) { return start + change * eased; }
        public override float FromObject(object value) { return Convert.ToSingle(value); }
    }

    internal sealed class ColorPlugin : TweenPlugin<Color, Color>
    {
        private readonly bool alphaOnly;
        public ColorPlugin(bool alphaOnly = false) { this.alphaOnly = alphaOnly; }
        public override Color FromValue(Color value) { return value; }
        public override Color ToValue(Color value, DOGetter<Color> getter)
        {
            if (!alphaOnly) return value;
            Color c = getter();
            c.a = value.a;
            return c;
        }
        public override Color Add(Color a, Color b) { return a + b; }
        public override Color Subtract(Color a, Color b) { return a - b; }
        public override Color Evaluate(Color start, Color change, float eased) { return start + change * eased; }
    }

    internal sealed class QuaternionPlugin : TweenPlugin<Quaternion, Quaternion>
    {
        public override Quaternion FromValue(Quaternion value) { return value; }
        public override Quaternion ToValue(Quaternion value, DOGetter<Quaternion> getter) { return value; }
        public override Quaternion Add(Quaternion a, Quaternion b) { return a * b; }
        public override Quaternion Subtract(Quaternion a, Quaternion b) { return Quaternion.Inverse(b) * a; }
        public override Quaternion Evaluate(Quaternion start, Quaternion change, float eased)
        {
            return start * Quaternion.SlerpUnclamped(Quaternion.identity, change, eased);
        }
    }

    // A rotation tweened through euler angles (DORotate, DOLocalRotate) as RotateMode says:
    // Fast takes the shortest way, FastBeyond360 the whole angle, LocalAxisAdd adds around the local axes.
    internal sealed class EulerPlugin : TweenPlugin<Quaternion, Vector3>
    {
        private readonly RotateMode mode;
        private Quaternion startRotation;
        public EulerPlugin(RotateMode mode) { this.mode = mode; }
        public override Vector3 FromValue(Quaternion value)
        {
            startRotation = value;
            return mode == RotateMode.LocalAxisAdd ? Vector3.zero : value.eulerAngles;
        }
        public override Quaternion ToValue(Vector3 value, DOGetter<Quaternion> getter)
        {
            return mode == RotateMode.LocalAxisAdd ? startRotation * Quaternion.Euler(value) : Quaternion.Euler(value);
        }
        public override Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        public override Vector3 Subtract(Vector3 a, Vector3 b)
        {
            if (mode != RotateMode.Fast) return a - b;
            return new Vector3(Mathf.DeltaAngle(b.x, a.x), Mathf.DeltaAngle(b.y, a.y), Mathf.DeltaAngle(b.z, a.z));
        }
        public override Vector3 Evaluate(Vector3 start, Vector3 change, float eased) { return start + change * eased; }
    }

    // DOText: the new text replaces the old one character by character, and what is left of the old one shrinks away.
    internal sealed class StringPlugin : TweenPlugin<string, string>
    {
        public override string FromValue(string value) { return value ?? string.Empty; }
        public override string ToValue(string value, DOGetter<string> getter) { return value; }
        public override string Add(string a, string b) { return a + b; }
        public override string Subtract(string a, string b) { return a; }
        public override string Evaluate(string start, string change, float eased)
        {
            string end = change ?? string.Empty;
            float t = Mathf.Clamp01(eased);
            int count = (int)Math.Round(end.Length * t);
            int kept = start.Length - (int)Math.Round(start.Length * t);
            string head = end.Substring(0, count);
            return start.Length > count ? head + start.Substring(count, Math.Min(start.Length - count, kept)) : head;
        }
        public override string FromObject(object value) { return value as string ?? string.Empty; }
    }

    // Shake and punch: the value travels through offsets from its start and comes back to it.
    internal sealed class OffsetPathPlugin : TweenPlugin<Vector3, Vector3>
    {
        private readonly Vector3[] offsets;
        private readonly bool snapping;
        public OffsetPathPlugin(Vector3[] offsets, bool snapping) { this.offsets = offsets; this.snapping = snapping; }
        public override Vector3 FromValue(Vector3 value) { return value; }
        public override Vector3 ToValue(Vector3 value, DOGetter<Vector3> getter)
        {
            return snapping ? new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z)) : value;
        }
        public override Vector3 Add(Vector3 a, Vector3 b) { return a; }
        public override Vector3 Subtract(Vector3 a, Vector3 b) { return Vector3.zero; }
        public override Vector3 Evaluate(Vector3 start, Vector3 change, float eased)
        {
            // offsets[0] is the start (zero) and the last one the return to the start.
            float p = Mathf.Clamp01(eased) * (offsets.Length - 1);
            int i = Math.Min((int)p, offsets.Length - 2);
            return start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], p - i);
        }
    }

    internal struct NoOptions
    {
    }
}
