// Stand-in for Unity's UnityEngine.Gradient: colour and alpha keys, evaluated as the engine blends them.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_ColorKeys.Clone(); } set { m_ColorKeys = Sorted(value, k => k.time); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); } set { m_AlphaKeys = Sorted(value, k => k.time); } }
        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var copy = keys != null ? (T[])keys.Clone() : new T[0];
            Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
            return copy;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateKeys(m_ColorKeys, time, k => k.time, k => k.color, Color.white);
            float a = EvaluateKeys(m_AlphaKeys, time, k => k.time, k => new Color(k.alpha, 0f, 0f, 0f), new Color(1f, 0f, 0f, 0f)).r;
            return new Color(c.r, c.g, c.b, a);
        }

        Color EvaluateKeys<T>(T[] keys, float time, Func<T, float> keyTime, Func<T, Color> value, Color fallback)
        {
            if (keys.Length == 0)
                return fallback;
            if (time <= keyTime(keys[0]))
                return value(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                float t1 = keyTime(keys[i]);
                if (time > t1)
                    continue;
                if (m_Mode == GradientMode.Fixed)
                    return value(keys[i]);
                float t0 = keyTime(keys[i - 1]);
                float f = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
                return Color.Lerp(value(keys[i - 1]), value(keys[i]), f);
            }
            return value(keys[keys.Length - 1]);
        }
    }
}
