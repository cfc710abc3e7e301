/*
 * Rewrites an image's mesh UVs so the sprite can be offset, scaled, cropped to its edges or shown
 * at native pixel size inside the rect. ModifyMesh optionally rebuilds a single quad with 0 to 1
 * UVs and reads it back as a triangle stream. ProcessRemap then scales and shifts each UV, and the
 * stream is written back. Each property setter stores its value and calls SetVerticesDirty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using Melvezo;

/// <summary>
/// Remap image.
/// </summary>
public class RemapImage : ResizableImage
{
	[SerializeField]
	bool useNativeSize = true;

	[SerializeField]
	bool useCustomViewSize = false;

	[SerializeField]
	bool useCropEdge = false;

	[SerializeField]
	bool regenerateVerts = true;

	[SerializeField]
	Vector2 customViewSize = Vector2.zero;

	[SerializeField]
	Vector2 offset = Vector2.zero;
	public bool UseNativeSize
	{
		get { return this.useNativeSize; }
		set
		{
			this.useNativeSize = value;
			SetVerticesDirty();
		}
	}

	public bool UseCustomViewSize
	{
		get { return this.useCustomViewSize; }
		set
		{
			this.useCustomViewSize = value;
			SetVerticesDirty();
		}
	}

	public bool UseCropEdge
	{
		get { return this.useCropEdge; }
		set
		{
			this.useCropEdge = value;
			SetVerticesDirty();
		}
	}

	public Vector2 CustomViewSize
	{
		get { return this.customViewSize; }
		set
		{
			this.customViewSize = value;
			SetVerticesDirty();
		}
	}

	public override Vector2 Offset
	{
		get { return this.offset; }
		set
		{
			this.offset = value;
			SetVerticesDirty();
		}
	}

	[SerializeField]
	Vector2 scale = Vector2.one;
	public override Vector2 Scale
	{
		get { return this.scale; }
		set
		{
			this.scale = value;
			SetVerticesDirty();
		}
	}

	Image image;

	RectTransform rectTransform;

	List<UIVertex> verts = new List<UIVertex>();

	protected override void OnEnable()
	{
		base.OnEnable();

		this.rectTransform = (RectTransform)this.transform;

		this.InitImage();
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		// Without an active effect or a sprite there is nothing to remap, so the incoming mesh is
		// left as it is.
		if (!this.IsActive() || this.image.overrideSprite == null)
		{
			return;
		}

		if (SystemInfo.npotSupport == NPOTSupport.Restricted &&
			this.image.overrideSprite.texture.mipmapCount > 1)
		{
			// Force to regenerate when NPOT mode is restricted.
			this.regenerateVerts = true;
		}

		if (this.regenerateVerts)
		{
			vh.Clear();

			// RectTransform rect.
			var size = this.rectTransform.rect.size;

			// Revise offset value.
			var offset = -Vector3.Scale(size, this.rectTransform.pivot);

			// Crop-edge sizes the quad to the sprite's pixel size times scale instead of the rect,
			// with the pivot shift reduced by twice the offset.
			if (this.useCropEdge)
			{
				size = Vector2.Scale(this.scale, this.image.overrideSprite.rect.size);
				offset = -Vector3.Scale(size - this.offset * 2, this.rectTransform.pivot);
			}

			// Corners run bottom-left, top-left, top-right, bottom-right with matching UVs, and
			// the two triangles cover the quad.
			vh.AddVert(offset + new Vector3(0f, 0f), this.image.color, new Vector2(0f, 0f));
			vh.AddVert(offset + new Vector3(0f, size.y), this.image.color, new Vector2(0f, 1f));
			vh.AddVert(offset + new Vector3(size.x, size.y), this.image.color, new Vector2(1f, 1f));
			vh.AddVert(offset + new Vector3(size.x, 0f), this.image.color, new Vector2(1f, 0f));

			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		vh.GetUIVertexStream(this.verts);

		// An empty stream is left alone rather than remapped.
		if (this.verts.Count == 0)
		{
			return;
		}

		this.ProcessRemap();

		vh.Clear();
		vh.AddUIVertexTriangleStream(this.verts);
	}

	void InitImage()
	{
		// If image component does not exists or image component is not on the this game object, then get or add image component. 
		if (this.image == null || this.image.transform != this.transform)
		{
			this.image = this.GetOrAddComponent<Image>();
		}
	}

	/// <summary>
	/// Divides each axis by the smallest listed power of two not below it; for example, 300 gives
	/// 300/512, about 0.586. Sizes above 4096 match no entry, and First then throws
	/// InvalidOperationException.
	/// </summary>
	Vector2 GetPotRatio(Vector2 textureSize)
	{
		return new Vector2
		{
			x = textureSize.x / pots.First(v => v >= textureSize.x || textureSize.x.Approximately((float)v)),
			y = textureSize.y / pots.First(v => v >= textureSize.y || textureSize.y.Approximately((float)v)),
		};
	}

	/// <summary>Process remap.</summary>
	void ProcessRemap()
	{
		var originalSize = this.image.overrideSprite.rect.size;
		var viewSize = this.useCustomViewSize ? this.customViewSize : this.rectTransform.rect.size;
		var scaleInv = new Vector2(1f / this.scale.x, 1f / this.scale.y);
		// Centres a scaled sprite: a 100-pixel sprite at scale 2 gives -(200 - 100)/2 = -50.
		var nativeOffset = -(Vector2.Scale(originalSize, this.scale) - originalSize) / 2f;

		if (SystemInfo.npotSupport == NPOTSupport.Restricted &&
			this.image.overrideSprite.texture.mipmapCount > 1)
		{
			// POT (Power of Two) texture process code.
			// The mipmap must be power of two, otherwise the mipmap not work.
			// In NPOT (Not Power of Two) constrict mode, we should recalculate the resized value to bind to POT.
			var potRatio = this.GetPotRatio(originalSize);

			scaleInv.Scale(potRatio);
		}

		if (this.useCropEdge)
		{
			viewSize = Vector2.Scale(this.scale, this.image.overrideSprite.rect.size);
			nativeOffset = -(Vector2.Scale(originalSize, this.scale) - originalSize + this.offset * 2) / 2f;
		}

		// Example: a 100x100 sprite in a 200x200 view at scale 1 gives scaleInv 2 and nativeOffset
		// 50. The scale is then -2/200 = -0.01 and uvOffset -0.5, so UVs 0 and 1 become -0.5 and
		// 1.5, drawing the sprite once at native size in the middle.
		if (this.useNativeSize && !originalSize.Approximately(viewSize))
		{
			// Support original sprite pixel size and calculate native uv offset.
			// NPOT or POT mode, calculate native size ratio.
			scaleInv.Scale(new Vector2(viewSize.x / originalSize.x, viewSize.y / originalSize.y));
			nativeOffset += (viewSize - originalSize) / 2f;
		}

		var scale = -new Vector2(scaleInv.x / viewSize.x, scaleInv.y / viewSize.y);
		var uvOffset = Vector2.Scale(scale, this.offset + nativeOffset);

		// Each UV becomes uv times scaleInv plus uvOffset, applied to every vertex of the triangle
		// stream.
		for (var i = 0; i < this.verts.Count; ++i)
		{
			var uiVertex = this.verts[i];
			uiVertex.uv0.Scale(scaleInv);
			uiVertex.uv0 += uvOffset;
			this.verts[i] = uiVertex;
		}
	}

	static int[] pots = new int[]
	{
		1 << 0,
		1 << 1,
		1 << 2,
		1 << 3,
		1 << 4,
		1 << 5,
		1 << 6,
		1 << 7,
		1 << 8,
		1 << 9,
		1 << 10,
		1 << 11,
		1 << 12,
	};

	void SetVerticesDirty()
	{
		GraphicEx.SetVerticesDirty(this.graphic);
	}
}
