/*
 * Extension helpers for Color: a per-channel comparison with a tolerance of 1/256, RGB inversion
 * with a chosen alpha, and packing into 32-bit integers from the Color32 bytes.
 */
using UnityEngine;
using Melvezo;

namespace IxmeZa
{
	public static class ColorExtMethod
	{
		public static bool Approximately(this Color lhs, Color rhs)
		{
			var fralpha = 1f / 256f;
			return lhs.r.Approximately(rhs.r, fralpha) &&
						lhs.g.Approximately(rhs.g, fralpha) &&
						lhs.b.Approximately(rhs.b, fralpha) &&
						lhs.a.Approximately(rhs.a, fralpha);
		}

		public static Color InverseColor(this Color src, float alpha)
		{
			return new Color(1 - src.r, 1 - src.g, 1 - src.b, alpha);
		}

		public static int ToARGB(this Color color)
		{
			Color32 c32 = (Color32)color;
			// Example: opaque red packs to 0xFFFF0000, which is negative as an int because alpha
			// fills the sign bit.
			return (c32.a << 24) | (c32.r << 16) | (c32.g << 8) | c32.b;
		}

		public static int ToRGBA(this Color color)
		{
			Color32 c32 = (Color32)color;
			return (c32.r << 24) | (c32.g << 16) | (c32.b << 8) | c32.a;
		}
	}
}
