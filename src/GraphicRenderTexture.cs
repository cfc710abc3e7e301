/*
 * Keeps a RawImage on this object showing a RenderTexture into which GraphicRenderTextureHelper
 * draws the descendant graphics of a target RectTransform. The RenderTexture property creates the
 * texture lazily from the temporary pool, sized to the target rect scaled by quality. The texture
 * is reallocated when that size changes and is returned to the pool on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;

[ExecuteInEditMode]
public class GraphicRenderTexture : UnityEngine.EventSystems.UIBehaviour
{
	[SerializeField] RawImage image;
	[SerializeField] RectTransform target;
	[SerializeField, Range(0, 1)] float quality = 1f;

	/// <summary>
	/// A 300×200 target at quality 0.5 gives a 150×100 texture, and with no target both sizes fall
	/// back to 1.
	/// </summary>
	int RenderWidth { get { return target ? Mathf.RoundToInt(target.rect.width * quality) : 1; } }
	int RenderHeight { get { return target ? Mathf.RoundToInt(target.rect.height * quality) : 1; } }
	RenderTexture RenderTexture
	{
		get
		{
			var rt = image.texture as RenderTexture;
			if (!rt)
			{
				rt = RenderTexture.GetTemporary(RenderWidth, RenderHeight, 24);
				rt.name = "(Runtime) Graphic Render Texture";
				rt.hideFlags = HideFlags.DontSave;
				image.texture = rt;
			}
			return rt;
		}
		set { image.texture = value; }
	}
	public RectTransform Target { get { return target; } set { target = value; } }

	protected override void OnEnable()
	{
		base.OnEnable();
		InitImage();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		CleanupRenderTexture();
	}

	[Button]
	public void RenderNow()
	{
		if (target == null)
		{
			return;
		}
		// Releasing the texture here nulls image.texture, so the RenderTexture getter on the next
		// line allocates a fresh one at the current size.
		if (RenderTexture.width != RenderWidth || RenderTexture.height != RenderHeight)
		{
			CleanupRenderTexture();
		}
		GraphicRenderTextureHelper.RenderGraphicNow(RenderTexture, target);
	}

	public void RenderNow(Color clearColor, bool clear)
	{
		if (target == null)
		{
			return;
		}
		if (RenderTexture.width != RenderWidth || RenderTexture.height != RenderHeight)
		{
			CleanupRenderTexture();
		}
		GraphicRenderTextureHelper.RenderGraphicNow(RenderTexture, target, clearColor, clear);
	}

	void InitImage()
	{
		if (image == null || image.transform != this)
		{
			image = this.GetOrAddComponent<RawImage>();
		}
	}

	void CleanupRenderTexture()
	{
		var rt = image.texture as RenderTexture;
		if (rt)
		{
			RenderTexture.ReleaseTemporary(rt);
			RenderTexture = null;
		}
	}
}
