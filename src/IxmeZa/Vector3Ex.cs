/*
 * Applies op to matching x, y and z pairs; for example, Mathf.Max gives a per-axis maximum.
 */
using System;

using UnityEngine;

namespace IxmeZa
{
	public static class Vector3Ex
	{
		public static Vector3 BinOpPerElement(Vector3 lhs, Vector3 rhs, Func<float, float, float> op)
		{
			return new Vector3(op.Invoke(lhs.x, rhs.x), op.Invoke(lhs.y, rhs.y), op.Invoke(lhs.z, rhs.z));
		}


	}
}
