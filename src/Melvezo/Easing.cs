/*
 * Maps a progress value t, meant to run from 0 to 1, to an eased value; Select turns an Equation
 * into one of these functions, falling back to Linear for any unlisted value.
 */
using System;

namespace Melvezo
{
    /// <summary>
    /// Easing curves over a rate from 0 to 1, by name or by Equation.
    /// </summary>
    public static class Easing
    {
        public enum Equation
        {
            Linear,
            QuadEaseIn,
            QuadEaseOut,
            QuadEaseInOut,
            CubicEaseIn,
            CubicEaseOut,
            CubicEaseInOut,
        }

        public static Func<float, float> Select(Equation equation)
        {
            switch (equation)
            {
                case Equation.QuadEaseIn: return QuadIn;
                case Equation.QuadEaseOut: return QuadOut;
                case Equation.QuadEaseInOut: return QuadInOut;
                case Equation.CubicEaseIn: return CubicIn;
                case Equation.CubicEaseOut: return CubicOut;
                case Equation.CubicEaseInOut: return CubicInOut;
                default: return Linear;
            }
        }

        public static float Linear(float t)
        {
            return t;
        }

        public static float QuadIn(float t)
        {
            return t * t;
        }

        public static float QuadOut(float t)
        {
            return -t * (t - 2f);
        }

        public static float QuadInOut(float t)
        {
            // Joins two quadratic halves at t = 0.5, both giving 0.5 there (2·0.25 = 0.5 and −0.5
            // + 2 − 1 = 0.5); at t = 1 it gives 1.
            return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
        }

        public static float CubicIn(float t)
        {
            return t * t * t;
        }

        public static float CubicOut(float t)
        {
            var u = t - 1f;
            return u * u * u + 1f;
        }

        public static float CubicInOut(float t)
        {
            // The second half reuses CubicOut on 2t − 1, scaled into 0.5 to 1: t = 0.75 gives
            // CubicOut(0.5) = 0.875, so 0.9375.
            return t < 0.5f ? 4f * t * t * t : CubicOut(2f * t - 1f) * 0.5f + 0.5f;
        }
    }
}
