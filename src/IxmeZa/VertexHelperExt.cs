/*
 * Reads VertexHelper's non-public m_Positions list by reflection, through a FieldInfo looked up
 * once. The caller gets the helper's own list, so edits change the helper.
 */
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.UI;

namespace IxmeZa
{
	public static class VertexHelperExt
	{
		public static List<Vector3> GetPositions(this VertexHelper vh)
		{
			return vhPositions.GetValue(vh) as List<Vector3>;
		}
		static readonly FieldInfo vhPositions = typeof(VertexHelper).GetField("m_Positions", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
	}
}
