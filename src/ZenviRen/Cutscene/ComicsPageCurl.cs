using System.Collections.Generic;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The page-curl transition's state: the effect settings, the curled page and its shadow as
    /// meshes, and the touch that drags the page.
    /// </summary>
    public class ComicsPageCurlEffectData : Transition.EffectData
    {
        public PageCurlProperties PageCurlProperties;
        public TouchTrackingProperties TouchTrackingProperties;

        public PagePlane ImagePlane;
        public PageShadow PageShadow;

        public Vector2 TouchStartPosition;
        public Vector2 TouchPrevPosition;
        public Vector2 PrevDeltaPosition;
    }

    /// <summary>
    /// How the page curls: the cone it wraps around (apex and angle from start to end of the
    /// turn), the lean of the curl, the timing, and how the back of the page and its shadow look.
    /// Apexes are in page heights below the page, angles in radians.
    /// </summary>
    public class PageCurlProperties
    {
        public float ConeApexStart = -4f;
        public float ConeApexEnd = -0.5f;
        public float ConeAngleStart = Mathf.PI * 0.45f;
        public float ConeAngleEnd = Mathf.PI * 0.1f;
        public float SkewBias = 0f;
        public int VertexPerEdge = 16;

        public float PageCurlDuration = 0.6f;
        public Ease PageCurlEaseType = Ease.OutQuad;

        public float BackfaceContrast = 0.8f;
        public float BackfaceBrightness = 0.9f;
        public Gradient PageCurlShadowGradient = new Gradient();

        public PageCurlProperties Clone()
        {
            return (PageCurlProperties)MemberwiseClone();
        }
    }

    /// <summary>
    /// How a drag turns the page: sensitivity and friction of the drag, how vertical movement
    /// bends and skews the curl, and the thresholds that turn the page or let it fall back.
    /// </summary>
    public class TouchTrackingProperties
    {
        public float TouchTrackiingSensitivity = 1.5f;
        public float TouchStartPositionRelativeCalibration = 1f;
        public float HorizontalFriction = 1f;
        public float VerticalFriction = 1f;
        public float BendingMildnessAlongYOffset = 1f;
        public float SkewFactorAlongYOffset = 0.5f;

        public float ForcePageTurnThreshold = 0.6f;
        public float JudgeAsPageTurnThreshold = 0.3f;
        public float JudgeAsSlidedThreshold = 0.02f;
        public float PageRollbackSpeed = 2f;
        public float PageRollbackSnapThreshold = 0.01f;

        public TouchTrackingProperties Clone()
        {
            return (TouchTrackingProperties)MemberwiseClone();
        }
    }

    /// <summary>
    /// The comics' shared page settings. UpdatePropertyValues reads them from the table
    /// Data/GlobalComicsPageProperties when it is there; otherwise the defaults stay.
    /// </summary>
    public static class GlobalComicsPageProperties
    {
        public static bool UseGlobalTransitionType = false;
        public static Transition.EffectType GlobalTransitionType = Transition.EffectType.PageCurl;
        public static PageCurlProperties PageCurlProperties = new PageCurlProperties();
        public static TouchTrackingProperties TouchTrackingProperties = new TouchTrackingProperties();

        class Values
        {
            public bool UseGlobalTransitionType;
            public Transition.EffectType GlobalTransitionType = Transition.EffectType.PageCurl;
            public PageCurlProperties PageCurlProperties = new PageCurlProperties();
            public TouchTrackingProperties TouchTrackingProperties = new TouchTrackingProperties();
        }

        public static void UpdatePropertyValues()
        {
            var values = BundleResources.LoadJson<Values>("Data/GlobalComicsPageProperties");
            if (values == null)
                return;

            UseGlobalTransitionType = values.UseGlobalTransitionType;
            GlobalTransitionType = values.GlobalTransitionType;
            PageCurlProperties = values.PageCurlProperties;
            TouchTrackingProperties = values.TouchTrackingProperties;
        }
    }

    /// <summary>
    /// A grid mesh: vertices row by row, two triangles per cell.
    /// </summary>
    public class PagePlane
    {
        public List<UIVertex> UIVertices = new List<UIVertex>();
        public int[] Indices = new int[0];
        public int Columns;
        public int Rows;

        public static PagePlane CreateGrid(int columns, int rows)
        {
            var plane = new PagePlane { Columns = columns, Rows = rows };
            for (int i = 0; i < (columns + 1) * (rows + 1); ++i)
                plane.UIVertices.Add(UIVertex.simpleVert);

            var indices = new List<int>();
            for (int row = 0; row < rows; ++row)
            {
                for (int column = 0; column < columns; ++column)
                {
                    int v = row * (columns + 1) + column;
                    indices.Add(v);
                    indices.Add(v + columns + 1);
                    indices.Add(v + columns + 2);
                    indices.Add(v + columns + 2);
                    indices.Add(v + 1);
                    indices.Add(v);
                }
            }
            plane.Indices = indices.ToArray();
            return plane;
        }
    }

    /// <summary>
    /// Wraps the page around a cone whose apex sits below the page on its left edge, then turns
    /// it about that edge: at progress 0 the page lies flat, at 1 it has turned over.
    /// </summary>
    public class ComicsPageCurlEffectGenerater
    {
        public void Generate(out PagePlane plane, float width, float height, float localZ, float progress, PageCurlProperties properties)
        {
            int edge = Mathf.Max(1, properties.VertexPerEdge);
            plane = PagePlane.CreateGrid(edge, edge);

            float apex = Mathf.Lerp(properties.ConeApexStart, properties.ConeApexEnd, progress) * height;
            float theta = Mathf.Lerp(properties.ConeAngleStart, properties.ConeAngleEnd, progress);
            float turn = Mathf.PI * progress;
            float sinTheta = Mathf.Sin(theta);

            for (int row = 0; row <= edge; ++row)
            {
                for (int column = 0; column <= edge; ++column)
                {
                    float u = (float)column / edge;
                    float v = (float)row / edge;
                    float x = u * width;
                    float y = v * height + properties.SkewBias * x;

                    // Cone deformation: the point keeps its distance R from the apex.
                    float radius = Mathf.Sqrt(x * x + (y - apex) * (y - apex));
                    float coneRadius = radius * sinTheta;
                    float beta = Mathf.Asin(Mathf.Clamp(x / Mathf.Max(radius, 0.0001f), -1f, 1f)) / Mathf.Max(sinTheta, 0.0001f);
                    float cx = coneRadius * Mathf.Sin(beta);
                    float cy = radius + apex - coneRadius * (1f - Mathf.Cos(beta)) * sinTheta;
                    float cz = coneRadius * (1f - Mathf.Cos(beta)) * Mathf.Cos(theta);

                    // Turn about the left edge.
                    float tx = cx * Mathf.Cos(turn) - cz * Mathf.Sin(turn);
                    float tz = cx * Mathf.Sin(turn) + cz * Mathf.Cos(turn);

                    var vertex = UIVertex.simpleVert;
                    vertex.position = new Vector3(tx - width * 0.5f, cy - height * 0.5f, localZ - tz);
                    vertex.uv0 = new Vector2(u, v);
                    vertex.color = Color.white;
                    plane.UIVertices[row * (edge + 1) + column] = vertex;
                }
            }
        }
    }

    /// <summary>
    /// The shadow the lifted page casts on the page below: the page's outline on the flat page,
    /// moved out by how high each point is lifted (up to spreadX, spreadY at full lift) and
    /// darkest halfway through the turn.
    /// </summary>
    public class ComicsPageShadowGenerator
    {
        public void Generate(out PagePlane shadowPlane, ref PagePlane imagePlane, float progress, float spreadX, float spreadY, Vector2 rectSize)
        {
            shadowPlane = PagePlane.CreateGrid(imagePlane.Columns, imagePlane.Rows);
            float maxLift = Mathf.Max(rectSize.x, 1f);
            float strength = Mathf.Sin(Mathf.PI * Mathf.Clamp01(progress));
            for (int i = 0; i < imagePlane.UIVertices.Count; ++i)
            {
                var source = imagePlane.UIVertices[i];
                float lift = Mathf.Clamp01(Mathf.Abs(source.position.z) / maxLift);
                var vertex = source;
                vertex.position = new Vector3(source.position.x + spreadX * lift, source.position.y - spreadY * lift, 0f);
                vertex.color = new Color(0f, 0f, 0f, strength * (1f - lift));
                shadowPlane.UIVertices[i] = vertex;
            }
        }
    }

    /// <summary>
    /// The object that draws the page's shadow: a raw image whose mesh is the shadow plane,
    /// coloured by the shadow gradient across the page.
    /// </summary>
    public class PageShadow
    {
        public class PageShadowProperty
        {
            public int VertexPerEdge;
            public Vector4 ClipBorder;
            public Gradient ShadowGradient;
        }

        public GameObject gameObject { get; private set; }
        public PagePlane Plane;

        readonly RawImage image;
        readonly SceneTransitionMesh mesh;
        Gradient shadowGradient;

        public PageShadow(string name, PageShadowProperty property)
        {
            gameObject = new GameObject(name);
            gameObject.AddComponent<RectTransform>();
            image = gameObject.AddComponent<RawImage>();
            image.raycastTarget = false;
            image.material = new Material(BundleResources.Load<Shader>("Shaders/ComicsPageShadow"));
            mesh = gameObject.AddComponent<SceneTransitionMesh>();
            mesh.ModifyMeshAction = (vh, rectTransform, progress) =>
            {
                if (Plane != null)
                    vh.AddUIVertexStream(Plane.UIVertices, new List<int>(Plane.Indices));
            };
            Plane = PagePlane.CreateGrid(Mathf.Max(1, property.VertexPerEdge), Mathf.Max(1, property.VertexPerEdge));
            SetShaderProperties(property.ClipBorder, property.ShadowGradient);
        }

        public void SetShaderProperties(Vector4 clipBorder, Gradient gradient)
        {
            image.material.SetVector("_ClipBorder", clipBorder);
            shadowGradient = gradient;
        }

        /// <summary>
        /// Tints the plane by the gradient along the page's width and redraws the shadow.
        /// </summary>
        public void SyncMeshAndPagePlane()
        {
            if (shadowGradient != null)
            {
                for (int i = 0; i < Plane.UIVertices.Count; ++i)
                {
                    var vertex = Plane.UIVertices[i];
                    var tint = shadowGradient.Evaluate(vertex.uv0.x);
                    Color32 color = vertex.color;
                    vertex.color = new Color(tint.r, tint.g, tint.b, tint.a * color.a / 255f);
                    Plane.UIVertices[i] = vertex;
                }
            }
            mesh.Progress = mesh.Progress;
        }
    }
}
