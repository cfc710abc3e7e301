/*
 * Extension helpers for destroying Unity objects and for copying a component's members by
 * reflection.
 */
using System;
using System.Reflection;

using UnityEngine;

namespace IxmeZa
{
	public static class UnityObjectEx
	{
		public static bool IsDestroyed(this UnityEngine.Object obj)
		{
			// Unity's overloaded == treats destroyed objects as null too.
			return obj == null;
		}

		public static void DestroySelf(this UnityEngine.Object obj)
		{
			if (IsDestroyed(obj))
				return;
			// Outside play mode in the editor, Destroy cannot be used, so DestroyImmediate is
			// called instead.
			if (Application.isEditor && !Application.isPlaying)
				UnityEngine.Object.DestroyImmediate(obj);
			else
				UnityEngine.Object.Destroy(obj);
		}

		public static T GetCopyOf<T>(this Component comp, T other) where T : Component
		{
			Type type = comp.GetType();
			if (type != other.GetType()) return null; // 다른 타입일 경우 복사를 취소함.

			// DeclaredOnly limits copying to members declared on the exact runtime type, not
			// inherited ones. Property setter failures are ignored, but field assignments are not
			// caught.
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

			PropertyInfo[] pinfos = type.GetProperties(flags);
			foreach (var pinfo in pinfos)
			{
				if (pinfo.CanWrite)
				{
					try
					{
						pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
					}
					catch
					{
					}
				}
			}

			FieldInfo[] finfos = type.GetFields(flags);
			foreach (var finfo in finfos)
			{
				finfo.SetValue(comp, finfo.GetValue(other));
			}

			return comp as T;
		}
	}
}
