/*
 * Draws an Image's sprite through a masking shader. ModifyMesh rebuilds the sprite's own geometry,
 * scaled by imageScale and shifted by maskOffset and the rect pivot, and stores in maskArea where
 * the RectTransform lies in that sprite's normalized space. GetModifiedMaterial copies the base
 * material into a pooled material and hands it the mask textures and maskArea. maskArea is only
 * written by ModifyMesh, so the material always sends whatever the last mesh pass stored; that is
 * why Offset and Scale dirty both vertices and material. Materials come from a static pool shared
 * by every instance and go back to it on disable.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using IxmeZa;

[ExecuteInEditMode]
public class MaskedImage : ResizableImage, IMaterialModifier
{
  /// <summary>
  /// Supplies the sprite and vertex color; InitImage rebinds it to an Image on this same GameObject
  /// when it is missing or points elsewhere.
  /// </summary>
  [SerializeField] private Image image;
  /// <summary>
  /// Multiplied by 100 for vertex positions and divided into the mask bounds, so a zero on either
  /// axis gives infinite or NaN bounds.
  /// </summary>
  [SerializeField] private Vector2 imageScale = Vector2.one;
  /// <summary>
  /// Moves the sprite mesh in rect units; ModifyMesh subtracts it from maskArea so the mask window
  /// stays on the rect while the image slides.
  /// </summary>
  [SerializeField] private Vector2 maskOffset;
  [SerializeField] private Texture2D maskTexture;
  [SerializeField] private Texture2D additiveMaskTexture;
  private Texture2D transparentTexture;

  private RectTransform rectTransform;
  /// <summary>
  /// Rect bounds in the sprite's normalized space as (minX, minY, maxX, maxY), sent to the shader
  /// as _MaskAreaUV.
  /// </summary>
  private Vector4 maskArea;

  /// <summary>
  /// Taken from the pool on the first GetModifiedMaterial and returned in OnDisable.
  /// </summary>
  protected Material material;

  //----------------------------------------------------------------------------------
  // properties
  //----------------------------------------------------------------------------------

  public Texture2D MaskTexture
  {
    get { return maskTexture; }
    // Only the material reads the mask textures, so the vertices are left alone.
    set
    {
      maskTexture = value;
      SetMaterialDirty();
    }
  }

  public Texture2D AdditiveMaskTexture
  {
    get { return additiveMaskTexture; }
    set
    {
      additiveMaskTexture = value;
      SetMaterialDirty();
    }
  }

  /// <summary>
  /// Lazily built 1x1 Alpha8 texture that stands in for a missing additive mask, so the shader slot
  /// is never empty.
  /// </summary>
  private Texture2D TransparentTexture
  {
    get
    {
      if (transparentTexture == null)
      {
        transparentTexture = new Texture2D(1, 1, TextureFormat.Alpha8, false);
        transparentTexture.SetPixel(1, 1, new Color(0, 0, 0, 0));
        transparentTexture.Apply();
      }

      return transparentTexture;
    }
  }

  public override Vector2 Offset
  {
    get => maskOffset;
    // Moving the mesh also changes maskArea, which only ModifyMesh computes, so both rebuilds are
    // requested.
    set
    {
      maskOffset = value;
      SetVerticesDirty();
      SetMaterialDirty();
    }
  }

  public override Vector2 Scale
  {
    get => imageScale;
    set
    {
      imageScale = value;
      SetVerticesDirty();
      SetMaterialDirty();
    }
  }

  //----------------------------------------------------------------------------------
  // implements
  //----------------------------------------------------------------------------------

  protected override void OnEnable()
  {
    base.OnEnable();

    // Cached because ModifyMesh reads the rect size and pivot on every rebuild.
    rectTransform = (RectTransform) transform;

    InitImage();
    SetMaterialDirty();
  }

  protected override void OnDisable()
  {
    base.OnDisable();

    // The ref clears the field, so the next enable spawns or reuses a material instead of using
    // one now sitting in the pool.
    DespawnMaterial(ref material);
  }

  public override void ModifyMesh(VertexHelper vh)
  {
    // With nothing to draw, the incoming mesh is kept and maskArea keeps its previous value.
    if (!IsActive() || image.overrideSprite == null)
      return;

    // Drops the quad the Image produced and replaces it with the sprite's tight mesh.
    vh.Clear();

    var spriteModel = image.overrideSprite;
    var vertices = spriteModel.vertices;
    var uv = spriteModel.uv;
    var indices = spriteModel.triangles;

    var imageSize = imageScale * 100.0f;
    // Centers the mesh on the rect whatever the pivot: a 200x100 rect with pivot (0,0) gives a
    // shift of (100,50), plus maskOffset.
    var imageOffset = -Vector2.Scale(rectTransform.rect.size, rectTransform.pivot - new Vector2(0.5f, 0.5f)) + maskOffset;

    for (var i = 0; i < vertices.Length; i++)
    {
      var position = Vector2.Scale(vertices[i], imageSize) + imageOffset;
      // Sprite UVs pass through unchanged, indexed in step with the vertices.
      vh.AddVert(position, image.color, uv[i]);
    }

    // Sprite triangles are index triples into the vertices just added, in the same order.
    for (var i = 0; i < indices.Length; i += 3)
      vh.AddTriangle(indices[i], indices[i + 1], indices[i + 2]);

    var rectSize = rectTransform.rect.size;
    var imageRectSize = spriteModel.rect.size;
    var maskMeshSize = Vector2.Scale(imageRectSize, imageScale);
    // Rect size measured in sprite pixels; a 200-wide rect over a 100-pixel sprite gives 2.
    var scaleRatio = new Vector2(rectSize.x / imageRectSize.x, rectSize.y / imageRectSize.y);

    // Maps the rect's half-extent around the sprite center: ratio 2 with imageScale 1 gives minX
    // -0.5 and maxX 1.5, and with imageScale 2 gives 0 and 1.
    var minX = (scaleRatio.x * -0.5f) / imageScale.x + 0.5f;
    var minY = (scaleRatio.y * -0.5f) / imageScale.y + 0.5f;
    var maxX = (scaleRatio.x * 0.5f) / imageScale.x + 0.5f;
    var maxY = (scaleRatio.y * 0.5f) / imageScale.y + 0.5f;
    // Same normalized units: an offset of 50 on a 100-wide sprite at scale 1 gives -0.5, moving
    // the area left as the image moves right.
    var offsetX = -maskOffset.x / maskMeshSize.x;
    var offsetY = -maskOffset.y / maskMeshSize.y;

    maskArea.x = minX + offsetX;
    maskArea.y = minY + offsetY;
    maskArea.z = maxX + offsetX;
    maskArea.w = maxY + offsetY;
  }

  public virtual Material GetModifiedMaterial(Material baseMaterial)
  {
    if (!IsActive())
      return baseMaterial;

    if (material == null)
      material = SpawnMaterial();

    // Base properties are recopied on each call so edits to the source material carry over, and
    // the mask values set below are written after them.
    material.CopyPropertiesFromMaterial(baseMaterial);

    // When the base material has no _SrcBlend, the pooled one gets standard alpha blending, source
    // alpha over one minus source alpha.
    if (!baseMaterial.HasProperty("_SrcBlend"))
      material.SetInt("_SrcBlend", (int) UnityEngine.Rendering.BlendMode.SrcAlpha);

    if (!baseMaterial.HasProperty("_SrcBlend"))
      material.SetInt("_DstBlend", (int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

    material.SetTexture("_MaskTex", maskTexture);
    // The additive slot always receives a texture, falling back to the transparent one.
    material.SetTexture("_AdditiveMaskTex", additiveMaskTexture != null ? additiveMaskTexture : TransparentTexture);
    material.SetVector("_MaskAreaUV", maskArea);

    return material;
  }
  
  private void InitImage()
  {
    if (image == null || image.transform != transform)
      image = this.GetOrAddComponent<Image>();

    image.type = Image.Type.Simple;
    // The Image is forced to Simple and made read-only in the inspector, since its mesh is
    // replaced in ModifyMesh.
    image.hideFlags = HideFlags.NotEditable;
  }

  private void SetMaterialDirty()
  {
    // Property setters run after destruction do nothing.
    if (IsDestroyed())
      return;

    GraphicEx.SetMaterialDirty(graphic);
  }

  private void SetVerticesDirty()
  {
    if (IsDestroyed())
      return;

    GraphicEx.SetVerticesDirty(graphic);
  }

  //----------------------------------------------------------------------------------
  // material pool
  //----------------------------------------------------------------------------------

  private static List<Material> materialPool = new List<Material>();

  /// <summary>
  /// Reuses the most recently returned material when one is pooled; otherwise builds a hidden,
  /// unsaved one from the masked shader. The pool is static, so materials outlive instances and are
  /// never destroyed here.
  /// </summary>
  protected virtual Material SpawnMaterial()
  {
    if (materialPool.Count > 0)
      return materialPool.RemoveLast();

    var shader = BundleResources.Load<Shader>("Shaders/Hidden-UI-Masked");
    var mat = new Material(shader);
    mat.name = "Masked Image Material";
    mat.hideFlags = HideFlags.HideAndDontSave;

    return mat;
  }

  protected virtual void DespawnMaterial(ref Material mat)
  {
    // Only a live material is pooled, and nulling the caller's field keeps it from being returned
    // twice.
    if (mat)
    {
      materialPool.Add(mat);
      mat = null;
    }
  }
}
