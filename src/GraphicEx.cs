/*
 * Static helpers that forward each dirty-marking call to a UI Graphic only when it is non-null.
 * Because Unity's null comparison also matches destroyed objects, callers can pass a missing or
 * destroyed component without checking first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;


public static class GraphicEx
{
	/**
	You need to use these instead of the default Graphic functions. They avoid null checks...
	*/

	public static void SetMaterialDirty( Graphic graphic )
	{
		if( graphic == null )
		{
			return;
		}
		graphic.SetMaterialDirty();
	}

	public static void SetVerticesDirty( Graphic graphic )
	{
		if( graphic == null )
		{
			return;
		}
		graphic.SetVerticesDirty();
	}

	public static void SetLayoutDirty( Graphic graphic )
	{
		if( graphic == null )
		{
			return;
		}
		graphic.SetLayoutDirty();
	}

	public static void SetAllDirty( Graphic graphic )
	{
		if( graphic == null )
		{
			return;
		}
		graphic.SetAllDirty();
	}

	/// <summary>
	/// Both editor-only methods have empty bodies, and the Conditional attribute strips every call
	/// to them from builds that lack UNITY_EDITOR.
	/// </summary>
	[Conditional( "UNITY_EDITOR" )]
	public static void RepaintScene()
	{
	}

	[Conditional( "UNITY_EDITOR" )]
	static void SetDirty( Graphic graphic, string name )
	{
	}
}
