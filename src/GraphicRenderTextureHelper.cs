/*
 * Draws the graphics under a RectTransform straight into a RenderTexture, outside the normal
 * canvas pass. The static constructor fetches Graphic's non-public shared worker mesh by
 * reflection and builds a fallback material from a bundled shader. If either is missing, rendering
 * returns without drawing. For each descendant graphic, the geometry is rebuilt into that shared
 * mesh, and a throwaway copy of its material draws it with matrices that map the target rect onto
 * the texture.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;

public static class GraphicRenderTextureHelper
{
	static List<Graphic> graphics = new List<Graphic>();
	static Mesh workerMesh = null;
	static Material defaultMaterialForRT = null;

	static GraphicRenderTextureHelper()
	{
		// workerMesh is a static non-public property, so it is read by reflection with a null
		// instance. Rebuild later writes each graphic's geometry into this same mesh.
		var vhProperty = typeof(Graphic).GetProperty("workerMesh", BindingFlags.Static | BindingFlags.NonPublic);
		if (vhProperty != null)
		{
			workerMesh = (Mesh)vhProperty.GetValue(null, null);
		}
		if (workerMesh == null)
		{
			Debug.LogError("Could not get value from 'Graphic.s_VertexHelper'. GraphicRenderTexture is not available.");
		}

		var shader = BundleResources.Load<Shader>("Shaders/Hidden-UI-Default (RT)");
		if (shader == null)
		{
			Debug.LogError("No 'Hidden/UI/Default (RenderTexture)' shader found. GraphicRenderTexture is not available.");
		}
		defaultMaterialForRT = new Material(shader);
		defaultMaterialForRT.hideFlags = HideFlags.HideAndDontSave;
	}

	public static void RenderGraphicNow(this RenderTexture rt, RectTransform target)
	{
		RenderGraphicNow(rt, target, Color.clear, true);
	}

	public static void RenderGraphicNow(RenderTexture rt, RectTransform target, Color clearColor)
	{
		RenderGraphicNow(rt, target, clearColor, true);
	}

	public static void RenderGraphicNow(RenderTexture rt, RectTransform target, Color clearColor, bool clear)
	{
		if (workerMesh == null || defaultMaterialForRT == null)
		{
			return;
		}
		if (rt == null || target == null)
		{
			Debug.LogWarning("texture or target is null.");
			return;
		}

		// The target is activated for the draw and restored at the end, since
		// GetComponentsInChildren with default arguments skips inactive objects.
		var activeSelf = target.GetActiveSelf();
		if (!activeSelf)
		{
			target.SetActive(true);
		}

		Graphics.SetRenderTarget(rt);
		if (clear)
		{
			GL.Clear(true, true, clearColor);
		}
		GL.PushMatrix();

		{
			var r = target.rect;
			// The pixel matrix maps the target's local rect onto the whole texture. For example, x
			// from -100 to 100 on a 200-wide centered rect spans the full width, so texture size
			// only changes resolution.
			GL.LoadPixelMatrix(r.x, r.xMax, r.y, r.yMax);
		}

		var camera = Camera.current;
		var view = !camera ? Matrix4x4.identity : Matrix4x4.TRS(camera.transform.position, camera.transform.rotation, Vector3.one);
		target.GetComponentsInChildren(graphics);
		foreach (var graphic in graphics)
		{
			// The target's own graphic is skipped, so only descendants are drawn.
			if (graphic.transform == target)
			{
				continue;
			}
			// Rebuilding fills the shared workerMesh with this graphic's vertices, which
			// DrawMeshNow then draws. This order per graphic is required because all graphics
			// share that mesh.
			graphic.SetVerticesDirty();
			graphic.Rebuild(CanvasUpdate.PreRender);
			var defaultMat = graphic.materialForRendering;
			// The stock UI material is swapped for the RenderTexture variant, and every copy gets
			// _RT set to 1.
			if (defaultMat == Graphic.defaultGraphicMaterial)
			{
				defaultMat = defaultMaterialForRT;
			}
			var mat = new Material(defaultMat);
			mat.CopyPropertiesFromMaterial(defaultMat);
			mat.SetFloat("_RT", 1);

			//--Display Effect--//
			if(graphic.transform.parent.name == "FxRoot")
            {
				var uiEffect = graphic.transform.GetComponent<UIEffect>();

				//Display Sprite Add Blend Mode (스프라이트)
				if(uiEffect != null && uiEffect.BlendMode != EvtaRel.Data.BlendMode.Default)
				{
					mat.SetFloat("_RTMode", 1);
				}
			}

			var texture = graphic.mainTexture;
			var texture2D = texture as Texture2D;

			// For Alpha8 textures, _TextureSampleAdd adds white with zero alpha, since their RGB
			// samples as black. For any other texture, it adds nothing.
			mat.SetTexture("_MainTex", texture);
			// override alpha
			mat.SetColor(
				"_TextureSampleAdd",
				texture2D == null || texture2D.format != TextureFormat.Alpha8
				? Color.clear
				: new Color(1f, 1f, 1f, 0f)
			);

			// #92 : rewrite clip rect
			var rectTr = ((RectTransform)graphic.transform).rect;
			// The clip rect extends one width and one height past each side. For example, x from
			// -50 to 50 becomes -150 to 150, so clipping by _ClipRect keeps the whole graphic.
			var clipRect = new Vector4(
				rectTr.x - rectTr.width,
				rectTr.y - rectTr.height,
				rectTr.xMax + rectTr.width,
				rectTr.yMax + rectTr.height
			);
			mat.SetVector("_ClipRect", clipRect);

			for (var i = 0; i < mat.passCount; i++)
			{
				if (!mat.SetPass(i))
				{
					continue;
				}
				// Vertices go from the graphic's local space to world space, then into the
				// target's local space, matching the pixel matrix set above.
				Graphics.DrawMeshNow(workerMesh, view * target.worldToLocalMatrix * graphic.transform.localToWorldMatrix);
			}

			// The material copy is destroyed per graphic. Edit mode requires DestroyImmediate
			// because Destroy is not allowed outside play mode.
			if (Application.isEditor && !Application.isPlaying)
			{
				Object.DestroyImmediate(mat);
			}
			else
			{
				Object.Destroy(mat);
			}
		}
		GL.PopMatrix();

		if (!activeSelf)
		{
			target.SetActive(false);
		}
	}

}
