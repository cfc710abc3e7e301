using UnityEngine;
using UnityEngine.UI;

using Melvezo;

/// <summary>
/// Resizable image.
/// Allow change offset and scale on runtime.
/// </summary>
public abstract class ResizableImage : BaseMeshEffect
{
	/// <summary>
	/// RemapImage rebuilds its vertices whenever either of these is set.
	/// </summary>
	public abstract Vector2 Offset { get; set; }
	public abstract Vector2 Scale { get; set; }
}
