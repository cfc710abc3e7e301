using System;
using System.Collections.Generic;

using UnityEngine;

namespace IxmeZa
{
	/// <summary>
	/// Curves through a list of points, walked by t from 0 (first point) to 1 (last point), the
	/// points equally spaced in t.
	/// </summary>
	public static class CubicInterpolation
	{
		/// <summary>
		/// Monotone cubic (Fritsch-Carlson) per axis: the curve passes through every point and
		/// never overshoots between two of them. The points are copied, so later changes to the
		/// list do not move the curve.
		/// </summary>
		public static Func<float, Vector3> Monotone(IList<Vector3> points)
		{
			var p = new List<Vector3>(points);
			int n = p.Count;
			if (n == 0)
			{
				return t => Vector3.zero;
			}
			if (n == 1)
			{
				var only = p[0];
				return t => only;
			}

			var tangents = new Vector3[n];
			for (int axis = 0; axis < 3; axis++)
			{
				var m = MonotoneTangents(p, axis);
				for (int i = 0; i < n; i++)
				{
					tangents[i][axis] = m[i];
				}
			}

			return t =>
			{
				float s = Mathf.Clamp01(t) * (n - 1);
				int k = Mathf.Min((int)s, n - 2);
				float u = s - k;
				float u2 = u * u;
				float u3 = u2 * u;
				float h00 = 2 * u3 - 3 * u2 + 1;
				float h10 = u3 - 2 * u2 + u;
				float h01 = -2 * u3 + 3 * u2;
				float h11 = u3 - u2;
				return h00 * p[k] + h10 * tangents[k] + h01 * p[k + 1] + h11 * tangents[k + 1];
			};
		}

		static float[] MonotoneTangents(List<Vector3> p, int axis)
		{
			int n = p.Count;
			var d = new float[n - 1];
			for (int k = 0; k < n - 1; k++)
			{
				d[k] = p[k + 1][axis] - p[k][axis];
			}

			var m = new float[n];
			m[0] = d[0];
			m[n - 1] = d[n - 2];
			for (int k = 1; k < n - 1; k++)
			{
				// A point where the slope changes sign is a local extremum: the curve is flat there.
				m[k] = (d[k - 1] * d[k] <= 0) ? 0 : (d[k - 1] + d[k]) * 0.5f;
			}

			for (int k = 0; k < n - 1; k++)
			{
				if (d[k] == 0)
				{
					m[k] = 0;
					m[k + 1] = 0;
					continue;
				}
				float a = m[k] / d[k];
				float b = m[k + 1] / d[k];
				float r = a * a + b * b;
				if (r > 9)
				{
					float tau = 3 / Mathf.Sqrt(r);
					m[k] = tau * a * d[k];
					m[k + 1] = tau * b * d[k];
				}
			}
			return m;
		}
	}
}
