// Stand-in for DOTween's shake, punch and jump tweens: the paths that they move a value along.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Shakes
    {
        // A fixed seed keeps runs repeatable without touching the game's own random numbers.
        private static readonly System.Random random = new System.Random(7919);

        private static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        // Random offsets (each turning about half round from the last, give or take randomness
        // degrees), vibrato per second, fading towards the end when fadeOut, then back to the start.
        internal static TweenerCore<Vector3, Vector3, NoOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count + 2];
            float angle = Range(0f, 360f);
            for (int i = 1; i <= count; i++)
            {
                float fade = fadeOut ? 1f - (i - 1) / (float)count : 1f;
                float rad = angle * Mathf.Deg2Rad;
                offsets[i] = new Vector3(
                    (float)Math.Cos(rad) * strength.x * fade,
                    (float)Math.Sin(rad) * strength.y * fade,
                    (random.Next(2) == 0 ? -1f : 1f) * strength.z * fade * Range(0.5f, 1f));
                angle += 180f + Range(-randomness, randomness);
            }
            offsets[count + 1] = Vector3.zero;
            var tween = new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, Vector3.zero, duration, new OffsetPathPlugin(offsets, snapping));
            tween.ease = Ease.Linear;
            return tween;
        }

        // Swings towards the punch and back past the start (elasticity), vibrato per second, dying out.
        internal static TweenerCore<Vector3, Vector3, NoOptions> Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count + 2];
            for (int i = 1; i <= count; i++)
            {
                float fade = 1f - (i - 1) / (float)count;
                offsets[i] = (i & 1) == 1 ? punch * fade : -punch * (fade * Mathf.Clamp01(elasticity));
            }
            offsets[count + 1] = Vector3.zero;
            var tween = new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, Vector3.zero, duration, new OffsetPathPlugin(offsets, snapping));
            tween.ease = Ease.Linear;
            return tween;
        }

        // Moves to the end while hopping numJumps times jumpPower high on the Y axis.
        internal static Sequence Jump(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue,
            float jumpPower, int numJumps, float duration, bool snapping)
        {
            var tween = new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, new JumpPlugin(jumpPower, Math.Max(1, numJumps), snapping));
            tween.ease = Ease.Linear;
            DOTween.Register(tween);
            var sequence = DOTween.Sequence();
            sequence.AddTween(0f, tween);
            return sequence;
        }

        private sealed class JumpPlugin : TweenPlugin<Vector3, Vector3>
        {
            private readonly float power;
            private readonly int jumps;
            private readonly bool snapping;
            public JumpPlugin(float power, int jumps, bool snapping) { this.power = power; this.jumps = jumps; this.snapping = snapping; }
            public override Vector3 FromValue(Vector3 value) { return value; }
            public override Vector3 ToValue(Vector3 value, DOGetter<Vector3> getter)
            {
                return snapping ? new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z)) : value;
            }
            public override Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
            public override Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
            public override Vector3 Evaluate(Vector3 start, Vector3 change, float eased)
            {
                Vector3 v = start + change * eased;
                v.y += power * Math.Abs((float)Math.Sin(Math.PI * jumps * eased));
                return v;
            }
        }
    }
}
