/*
 * Returns the z of the 3D cross product, positive when rhs lies counter-clockwise from lhs.
 */
using UnityEngine;

namespace IxmeZa
{
	public static class Vector2Ex
	{
		public static float Cross(Vector2 lhs, Vector2 rhs)
		{
			return lhs.x * rhs.y - lhs.y * rhs.x;
		}
	}
}
