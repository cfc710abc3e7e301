/*
 * Replaces the mesh of a sibling Image or RawImage with a rounded rectangle whose rim fades to
 * zero alpha. InitCorner caches one quarter-circle arc as a list of inner points and a list of
 * outer points. ModifyMesh rebuilds the whole mesh from that cache: four corners, four edge strips
 * and the inner rectangle. Each corner is the cached arc rotated into place, or a square corner
 * when that corner's flag is off. Every piece puts opaque vertices inside and transparent ones on
 * the outline, so a fade band of fadeDistance runs around the shape. Setters that change the arc's
 * shape rerun InitCorner before marking vertices dirty; the other setters only mark them dirty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using Melvezo;
using Sirenix.OdinInspector;
using IxmeZa;

/// <summary>
/// Runs in edit mode so the rounded mesh also shows in the editor outside play mode.
/// </summary>
[ExecuteInEditMode]
public class RoundImage : BaseMeshEffect
{
    /// <summary>
    /// Graphic whose mesh is rebuilt; ModifyMesh only acts when it is an Image or a RawImage.
    /// </summary>
    MaskableGraphic image;
    RectTransform rectTransform;

    /// <summary>
    /// Corner radius, in rect units when basedOnRectTransform is set, otherwise in texture pixels
    /// scaled into the rect.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    float roundSize = 10;
    /// <summary>
    /// Width of the band that fades to transparent at the rim, in the same units as roundSize.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    float fadeDistance = 1;
    /// <summary>
    /// Number of intermediate arc points per corner; InitCorner clamps it to zero or more.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    int cornerDensity = 7;
    [SerializeField]
    [HideInInspector]
    bool basedOnRectTransform = true;

    /// <summary>
    /// A false flag draws that corner square, still with the same fade band.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    bool roundLT = true;
    [SerializeField]
    [HideInInspector]
    bool roundRT = true;
    [SerializeField]
    [HideInInspector]
    bool roundLB = true;
    [SerializeField]
    [HideInInspector]
    bool roundRB = true;

    /// <summary>
    /// Quarter-arc points on the outline, relative to the corner centre, running from
    /// (-roundSize,0) to (0,roundSize); they are drawn with zero alpha.
    /// </summary>
    List<Vector3> cornerOutside = new List<Vector3>();
    /// <summary>
    /// Matching points pulled fadeDistance toward the centre and drawn opaque; after InitCorner
    /// both lists hold cornerDensity + 2 entries.
    /// </summary>
    List<Vector3> cornerInside = new List<Vector3>();

    /// <summary>
    /// Inspector edits go through these properties, so values that shape the arc rebuild the cached
    /// corner lists before the mesh is marked dirty.
    /// </summary>
    [ShowInInspector]
    public float RoundSize { get { return roundSize; } set { roundSize = value; InitCorner(); SetVerticesDirty(); } }
    [ShowInInspector]
    public float FadeDistance { get { return fadeDistance; } set { fadeDistance = value; InitCorner(); SetVerticesDirty(); } }
    [ShowInInspector]
    public int CornerDensity { get { return cornerDensity; } set { cornerDensity = value; InitCorner(); SetVerticesDirty(); } }
    [ShowInInspector]
    public bool BasedOnRectTransform { get { return basedOnRectTransform; } set { basedOnRectTransform = value; SetVerticesDirty(); } }

    [ShowInInspector]
    public bool RoundLT { get { return roundLT; } set { roundLT = value; SetVerticesDirty(); } }
    [ShowInInspector]
    public bool RoundRT { get { return roundRT; } set { roundRT = value; SetVerticesDirty(); } }
    [ShowInInspector]
    public bool RoundLB { get { return roundLB; } set { roundLB = value; SetVerticesDirty(); } }
    [ShowInInspector]
    public bool RoundRB { get { return roundRB; } set { roundRB = value; SetVerticesDirty(); } }

    protected override void OnEnable()
    {
        base.OnEnable();

        rectTransform = transform as RectTransform;

        // init variety
        InitImage();
        // The corner lists must be filled before the first ModifyMesh, because AddRound reads
        // them.
        InitCorner();
        SetVerticesDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        // Other graphics keep their own mesh untouched.
        if (!(image is Image) && !(image is RawImage)) return;

        // Discards the graphic's own quad; every vertex below is added from scratch.
        vh.Clear();

        // options
        Vector2 rectSize = rectTransform.rect.size;
        // Reference size that roundSize is measured in: either the rect itself or the main
        // texture's pixel size.
        Vector2 textureSize = (BasedOnRectTransform ? rectSize : new Vector2(image.mainTexture.width, image.mainTexture.height));
        // Bottom-left corner of the rect in local space; for a 200x100 rect with pivot (0.5,0.5)
        // it is (-100,-50).
        Vector3 origin = -Vector3.Scale(rectSize, rectTransform.pivot);
        // Converts reference units to rect units; a 400x200 texture on that 200x100 rect gives
        // (0.5,0.5), so a roundSize of 10 becomes 5 units.
        Vector3 sizeProportion = new Vector3(rectSize.x / textureSize.x, rectSize.y / textureSize.y, 1);

        // info
        Vector4 vertPos = new Vector4(roundSize * sizeProportion.x + origin.x, roundSize * sizeProportion.y + origin.y, (textureSize.x - roundSize) * sizeProportion.x + origin.x, (textureSize.y - roundSize) * sizeProportion.y + origin.y);
        // vertPos holds the inner rectangle (left, bottom, right, top) inset by the scaled radius.
        // vertRange holds the full rect in the same order, and every vertex's UV is interpolated
        // against it.
        Vector4 vertRange = new Vector4(origin.x, origin.y, rectSize.x + origin.x, rectSize.y + origin.y);

        // The default is the full texture; a RawImage uses its uvRect, and a Simple Image with a
        // sprite uses the sprite's inner UV.
        Vector4 uvRange = new Vector4(0, 0, 1, 1);
        if (image is RawImage)
        {
            RawImage rawImage = image as RawImage;
            uvRange.x = rawImage.uvRect.x;
            uvRange.y = rawImage.uvRect.y;
            uvRange.z = rawImage.uvRect.xMax;
            uvRange.w = rawImage.uvRect.yMax;
        }
        else
        {
            Image img = image as Image;
            if (img.type == Image.Type.Simple)
            {
                if (img.sprite != null)
                    uvRange = DataUtility.GetInnerUV(img.sprite);
            }
            else
            {
                // Other Image types keep the full 0..1 UV range after logging, and the mesh is
                // still built.
                Debug.LogError(base.gameObject.GetHierarchyName(Application.isEditor) + " has invalid image type of Image component. Use simple type or Replace to RawImage.");
            }
        }

        // 網格編號
        //_0__4__6__5__7
        //|_1__|__|__|__|_8
        //2  3 | | |__9|_10
        //|__|_|_|_12|_13|_11
        //_|__|_|_|_|15|_14

        // 四角
        AddEdge(roundLT, vh, new Vector3(vertPos.x, vertPos.w), sizeProportion, Quaternion.identity, vertRange, uvRange);
        // Corners turned by 90 or 270 degrees swap the x and y scale, because the turn sends the
        // arc's local x onto the rect's y axis.
        AddEdge(roundRT, vh, new Vector3(vertPos.z, vertPos.w), new Vector3(sizeProportion.y, sizeProportion.x, 1), Quaternion.Euler(0, 0, -90), vertRange, uvRange);
        AddEdge(roundRB, vh, new Vector3(vertPos.z, vertPos.y), sizeProportion, Quaternion.Euler(0, 0, -180), vertRange, uvRange);
        AddEdge(roundLB, vh, new Vector3(vertPos.x, vertPos.y), new Vector3(sizeProportion.y, sizeProportion.x, 1), Quaternion.Euler(0, 0, -270), vertRange, uvRange);

        // 四邊
        AddSide(vh, new Vector3(vertPos.x, rectSize.y + origin.y), new Vector2(vertPos.z - vertPos.x, roundSize * sizeProportion.y), FadeDistance * sizeProportion.y, Quaternion.identity, vertRange, uvRange);
        // Each side starts on the outer edge at one inner corner and runs along that edge for the
        // inner width or height; its depth is the scaled radius.
        AddSide(vh, new Vector3(rectSize.x + origin.x, vertPos.w), new Vector2(vertPos.w - vertPos.y, roundSize * sizeProportion.x), FadeDistance * sizeProportion.x, Quaternion.Euler(0, 0, -90), vertRange, uvRange);
        AddSide(vh, new Vector3(vertPos.z, origin.y), new Vector2(vertPos.z - vertPos.x, roundSize * sizeProportion.y), FadeDistance * sizeProportion.y, Quaternion.Euler(0, 0, -180), vertRange, uvRange);
        AddSide(vh, new Vector3(origin.x, vertPos.y), new Vector2(vertPos.w - vertPos.y, roundSize * sizeProportion.x), FadeDistance * sizeProportion.x, Quaternion.Euler(0, 0, -270), vertRange, uvRange);

        // 中間4邊形
        int start = vh.currentVertCount;
        // The inner rectangle, fully opaque, fills the area that the corners and sides leave
        // uncovered.
        AddVert(vh, new Vector3(vertPos.x, vertPos.y), image.color, vertRange, uvRange);
        AddVert(vh, new Vector3(vertPos.x, vertPos.w), image.color, vertRange, uvRange);
        AddVert(vh, new Vector3(vertPos.z, vertPos.w), image.color, vertRange, uvRange);
        AddVert(vh, new Vector3(vertPos.z, vertPos.y), image.color, vertRange, uvRange);
        vh.AddTriangle(start, start + 1, start + 2);
        vh.AddTriangle(start + 2, start + 3, start);
    }

    void InitImage()
    {
        if (!image || image.transform != transform)
            image = this.GetOrAddComponent<MaskableGraphic>();
    }

    /// <summary>
    /// Builds the top-left quarter arc around a corner centre at the origin. Each step turns
    /// clockwise by 90/(cornerDensity+1) degrees, so a density of 7 gives 11.25-degree steps and 9
    /// points. The fade offset turns with the point, which keeps each inner point fadeDistance
    /// inside the outline. Both end points are set exactly rather than reached by rotation.
    /// </summary>
    public void InitCorner()
    {
        // Clamped so the step angle stays finite and at least the two end points exist.
        cornerDensity = Mathf.Max(0, cornerDensity);

        cornerOutside.Clear();
        cornerInside.Clear();

        Vector3 corner = Vector3.left * roundSize;
        cornerOutside.Add(corner);

        Vector3 fade = Vector3.right * fadeDistance;
        cornerInside.Add(corner + fade);

        Quaternion unitRotation = Quaternion.Euler(0, 0, -90f / (cornerDensity + 1));
        for (int i = 0; i < cornerDensity; i++)
        {
            corner = unitRotation * corner;
            fade = unitRotation * fade;

            cornerOutside.Add(corner);
            cornerInside.Add(corner + fade);
        }

        corner = Vector3.up * roundSize;
        cornerOutside.Add(corner);
        cornerInside.Add(corner + Vector3.down * fadeDistance);
    }

    /// <summary>
    /// AddCorner receives the radius and fade already scaled per axis, while AddRound scales the
    /// cached arc points itself.
    /// </summary>
    void AddEdge(bool isRound, VertexHelper vh, Vector3 origin, Vector3 scale, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        if (isRound)
            AddRound(vh, origin, scale, rotation, vertRange, uvRange);
        else
            AddCorner(vh, origin, new Vector2(roundSize * scale.x, roundSize * scale.y), new Vector2(fadeDistance * scale.x, fadeDistance * scale.y), rotation, vertRange, uvRange);
    }

    /// <summary>
    /// Vertex layout: the centre at start, then the inner points, then the outer points. Each arc
    /// segment i adds one fan triangle from the centre and two triangles joining inner points i and
    /// i+1 to outer points i and i+1, which forms the fade band.
    /// </summary>
    void AddRound(VertexHelper vh, Vector3 origin, Vector3 scale, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        int start = vh.currentVertCount;
        AddVert(vh, origin, image.color, vertRange, uvRange);

        for (int i = 0; i < cornerInside.Count; i++)
        {
            Vector3 unitPos = origin + rotation * Vector3.Scale(cornerInside[i], scale);
            AddVert(vh, unitPos, image.color, vertRange, uvRange);
        }

        for (int i = 0; i < cornerOutside.Count; i++)
        {
            Vector3 unitPos = origin + rotation * Vector3.Scale(cornerOutside[i], scale);
            // Outline vertices keep the colour but get zero alpha, so the band fades outward.
            AddVert(vh, unitPos, image.color.OverrideAlpha(0), vertRange, uvRange);
        }

        for (int i = 0; i < cornerInside.Count - 1; i++)
        {
            vh.AddTriangle(start, start + i + 1, start + i + 2);
            vh.AddTriangle(start + i + 1, start + i + 1 + cornerInside.Count, start + i + 2 + cornerInside.Count);
            vh.AddTriangle(start + i + 2 + cornerInside.Count, start + i + 2, start + i + 1);
        }
    }

    /// <summary>
    /// Square corner: vertex 0 is the inner corner; 1, 5 and 6 are opaque points lying fade inside
    /// the outline; 2, 3 and 4 lie on the outline with zero alpha. Triangles 0-1-6 and 6-5-0 fill
    /// the opaque part, and the other four fill the L-shaped fade band.
    /// </summary>
    void AddCorner(VertexHelper vh, Vector3 origin, Vector2 size, Vector2 fade, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        int start = vh.currentVertCount;

        //    8   9
        //  5|6__7 
        //  4|_____|10
        //  3  2|___|11
        //  1    |12
        //__0_____|13

        AddVert(vh, origin, image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(fade.x - size.x, 0), image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(-size.x, 0), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(-size.x, size.y), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(0, size.y), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(0, size.y - fade.y), image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(fade.x - size.x, size.y - fade.y), image.color, vertRange, uvRange);

        AddTriangle(vh, start, 0, 1, 6);
        AddTriangle(vh, start, 6, 5, 0);
        AddTriangle(vh, start, 1, 2, 3);
        AddTriangle(vh, start, 3, 6, 1);
        AddTriangle(vh, start, 5, 6, 3);
        AddTriangle(vh, start, 3, 4, 5);
    }

    /// <summary>
    /// Edge strip from the inner rectangle out to the outer edge at origin. Vertices 0 and 5 sit on
    /// the inner side, 1 and 4 lie fade inside the edge, and 2 and 3 sit on the edge with zero
    /// alpha. The first two triangles fill the opaque part and the last two fill the fade band.
    /// </summary>
    void AddSide(VertexHelper vh, Vector3 origin, Vector2 size, float fade, Quaternion rotation, Vector4 vertRange, Vector4 uvRange)
    {
        int start = vh.currentVertCount;

        //__5__4
        //3  2|
        //  1 |
        //0|_|0

        AddVert(vh, origin + rotation * new Vector3(0, -size.y), image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(0, -fade), image.color, vertRange, uvRange);
        AddVert(vh, origin, image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(size.x, 0), image.color.OverrideAlpha(0), vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(size.x, -fade), image.color, vertRange, uvRange);
        AddVert(vh, origin + rotation * new Vector3(size.x, -size.y), image.color, vertRange, uvRange);

        AddTriangle(vh, start, 0, 1, 4);
        AddTriangle(vh, start, 4, 5, 0);
        AddTriangle(vh, start, 1, 2, 3);
        AddTriangle(vh, start, 3, 4, 1);
    }

    void AddVert(VertexHelper vh, Vector3 pos, Color color, Vector4 vertRange, Vector4 uvRange)
    {
        // The UV comes from where pos lies within vertRange: each axis is handed with its uvRange
        // bounds to Number.Proportion. The texture therefore spans the whole rect instead of being
        // remapped for each piece.
        Vector2 uv = new Vector2(Number.Proportion(vertRange.x, pos.x, vertRange.z, uvRange.x, uvRange.z),
                                 Number.Proportion(vertRange.y, pos.y, vertRange.w, uvRange.y, uvRange.w));
        vh.AddVert(pos, color, uv);
    }

    /// <summary>
    /// Indices are relative to start, the vertex count taken before the piece was added.
    /// </summary>
    void AddTriangle(VertexHelper vh, int start, int idx0, int idx1, int idx2)
    {
        vh.AddTriangle(start + idx0, start + idx1, start + idx2);
    }

    void SetVerticesDirty()
    {
        // Marks the graphic's vertices dirty through GraphicEx, so the mesh is rebuilt with this
        // modifier.
        GraphicEx.SetVerticesDirty(this.graphic);
    }
}
