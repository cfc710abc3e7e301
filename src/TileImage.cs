/*
 * Rewrites the UVs of a Simple Image's quad so its sprite repeats across the rect at a fixed pixel
 * size instead of stretching. OnEnable caches the RectTransform and locks the Image on the same
 * object to the Simple type. ModifyMesh reads the six-vertex triangle stream into the shared verts
 * buffer, recomputes the UVs in GenerateTiledSpriteForWrapModeRepeat, and writes the buffer back.
 * Property setters, and rotation changes detected in Update, mark the vertices dirty so the mesh
 * is rebuilt.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[DisallowMultipleComponent]
[AddComponentMenu("UI/Tile Image")]
public class TileImage : BaseMeshEffect
{
    [SerializeField]
    private Image image = null;

    [SerializeField]
    private bool ignoreRotation = false;

    private RectTransform rectTransform;

    [SerializeField]
    private Vector2 tileOrigin = Vector2.one / 2;
    [SerializeField]
    private Vector2 tilePivot = Vector2.one / 2;
    [SerializeField]
    private Vector2 tileScale = Vector2.one;

    /// <summary>
    /// Reused buffer that ModifyMesh fills with GetUIVertexStream and
    /// GenerateTiledSpriteForWrapModeRepeat edits in place, so no list is allocated per rebuild.
    /// </summary>
    List<UIVertex> verts = new List<UIVertex>();

    /// <summary>
    /// Last rotation seen by Update; it is only compared while ignoreRotation is set.
    /// </summary>
    private Quaternion prevRotation = Quaternion.identity;


    /// <summary>
    /// 이미지
    /// </summary>
    public Sprite   Sprite
    {
        get { return image.sprite; }
        set
        {
            image.sprite = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 색상
    /// </summary>
    public Color    Color
    {
        get { return image.color; }
        set
        {
            image.color = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 마테리얼
    /// </summary>
    public Material Material
    {
        get { return image.material; }
        set
        {
            image.material = value;
            SetMaterialDirty();
        }
    }

    /// <summary>
    /// 타일 오프셋
    /// </summary>
    public Vector2  TileOrigin
    {
        get { return tileOrigin; }
        set
        {
            tileOrigin = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 타일 시작 위치 조정
    /// </summary>
    public Vector2  TilePivot
    {
        get { return tilePivot; }
        set
        {
            tilePivot = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 타일 크기
    /// </summary>
    public Vector2  TileScale
    {
        get { return tileScale; }
        set
        {
            tileScale = value;
            SetVerticesDirty();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rectTransform = (RectTransform) transform;

        InitImage();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Makes the Image editable again after InitImage set it to NotEditable.
        image.hideFlags = HideFlags.None;
    }

    [Melvezo.UnityHandler]
    void    Update()
    {
        // A rotation change alone does not rebuild the mesh, but the UV rotation depends on it, so
        // the rotation is polled each frame and a rebuild is forced when it changes.
        if (ignoreRotation &&
            prevRotation != rectTransform.rotation)
        {
            prevRotation = rectTransform.rotation;
            SetVerticesDirty();
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
		if (!IsActive() ||
            image.overrideSprite == null)
			return;

        // need to check when the image is created in the editor
        if (image.overrideSprite.texture.wrapMode != TextureWrapMode.Repeat)
			return;

        vh.GetUIVertexStream(verts);

        if (verts.Count == 0)
            return;

        // A Simple image yields one quad as two triangles, which is six vertices; sliced, tiled or
        // filled images yield other counts and are skipped.
        if (verts.Count != 6)
        {
            Debug.LogWarning("The image type may not be 'Simple'");
            return;
        }
        
		// Clearing first lets the edited stream replace the quad rather than add to it.
		vh.Clear();
		GenerateTiledSpriteForWrapModeRepeat();
        vh.AddUIVertexTriangleStream(verts);
    }

    void    InitImage()
    {
        // The serialized Image is reused only when it sits on this GameObject; otherwise one is
        // fetched or added here.
        if (image == null || image.transform != transform)
        {
            image = this.GetOrAddComponent<Image>();
        }
        // Forced to Simple so ModifyMesh always receives the single quad it expects.
        image.type = Image.Type.Simple;
        image.hideFlags = HideFlags.NotEditable;
    }

    /// <summary>
    /// The incoming UVs span 0..1 over the quad. The first pass subtracts tileOrigin and multiplies
    /// x by width/height, so one UV unit equals the rect's height on both axes. Example: rect
    /// 200x100 with origin (0.5,0.5) turns the corner UV (1,1) into (0.5,0.5) and then into
    /// (1.0,0.5).
    /// </summary>
    void GenerateTiledSpriteForWrapModeRepeat()
    {
        Vector2 count;

        var rect = rectTransform.rect;
        count = rect.size;

        float ratio = count.x / count.y;

        // setup UV for aspect: uv offset uv pivot uv scale
        for (int i = 0; i < verts.Count; ++i)
        {
            var vert = verts[i];

            vert.uv0 -= this.tileOrigin;

            vert.uv0.x *= ratio;

            verts[i] = vert;
        }

        // In the stream, verts[0] and verts[2] are opposite corners of the quad. The pivot is the
        // point tileOrigin of the way between them. The UVs are rotated about it by the rect's
        // local z angle, so the pattern does not turn with the rect.
        if (ignoreRotation)
        {
            var rot = Quaternion.Euler(0, 0,
                this.rectTransform.localRotation.eulerAngles.z);

            var pivot = new Vector2(
                Mathf.Lerp(verts[0].uv0.x, verts[2].uv0.x, this.tileOrigin.x),
                Mathf.Lerp(verts[0].uv0.y, verts[2].uv0.y, this.tileOrigin.y));

            for (int i = 0; i < verts.Count; ++i)
            {
                var vert = verts[i];

                vert.uv0 -= pivot;

                vert.uv0 = rot * vert.uv0;

                vert.uv0 += pivot;

                verts[i] = vert;
            }
        }

        // A tile's size is the sprite's pixel size times tileScale. Dividing the rect height by it
        // makes each tile cover that many rect units. Example: a 200x100 rect with a 50x50 sprite
        // gives a scale of (2,2). The x span of 2.0 becomes 4 tiles and the y span of 1.0 becomes
        // 2 tiles.
        var size = Vector2.Scale(this.image.overrideSprite.rect.size, this.tileScale);

        // setup scale
        Vector2 scale = new Vector2(count.y / size.x,
            count.y / size.y);

        for (int i = 0; i < verts.Count; ++i)
        {
            var vert = verts[i];

            vert.uv0.Scale(scale);
            // tilePivot is added after scaling, so it shifts the pattern in whole-tile units.
            vert.uv0 += tilePivot;

            verts[i] = vert;
        }
    }

    void    SetVerticesDirty()
    {
        GraphicEx.SetVerticesDirty(this.graphic);
    }

    void    SetMaterialDirty()
    {
        GraphicEx.SetMaterialDirty(this.graphic);
    }
}
