// Stand-in for Unity's UnityEngine.UI.RawImage, Mask, RectMask2D, GraphicRaycaster and CanvasScaler:
// state holders; nothing is drawn or masked.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() {}

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }

        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            // Sets sizeDelta straight from the fractional product; Unity rounds width and height
            // to whole pixels and first sets anchorMax to anchorMin, so the anchors do not stretch
            // the size.
            if (m_Texture != null && rt != null)
                rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public interface IClippable
    {
        GameObject gameObject { get; }
        RectTransform rectTransform { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class Mask : UIBehaviour, IMaterialModifier
    {
        [SerializeField] bool m_ShowMaskGraphic = true;

        protected Mask() {}

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        /// <summary>
        /// Returns the material unchanged, so nothing is masked; Unity's Mask returns a stencil
        /// material.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        [SerializeField] Vector4 m_Padding;

        protected RectMask2D() {}

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Vector4 padding { get { return m_Padding; } set { m_Padding = value; } }
        public Rect canvasRect { get { return rectTransform.rect; } }
    }

    // Finds the raycast-target graphics of its canvas whose rect holds the screen point (a screen-space
    // canvas's world space is the screen's).
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] bool m_IgnoreReversedGraphics = true;

        protected GraphicRaycaster() {}

        public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }

        /// <summary>
        /// ignoreReversedGraphics is never read, depth is the order from GetComponentsInChildren
        /// rather than the graphic's render depth, results are not sorted and no camera is used,
        /// unlike Unity.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
                return;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            var corners = new Vector3[4];
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null)
                    continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                float minX = Mathf.Min(corners[0].x, corners[2].x), maxX = Mathf.Max(corners[0].x, corners[2].x);
                float minY = Mathf.Min(corners[0].y, corners[2].y), maxY = Mathf.Max(corners[0].y, corners[2].y);
                if (p.x < minX || p.x > maxX || p.y < minY || p.y > maxY)
                    continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    depth = i,
                    sortingOrder = canvas.sortingOrder,
                    screenPosition = p,
                    worldPosition = new Vector3(p.x, p.y, 0f),
                });
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2,
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2,
        }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;

        protected CanvasScaler() {}

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Handle(); } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; Handle(); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update() { Handle(); }

        // The canvas scale factor for the screen size, as the engine works it out.
        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !isActiveAndEnabled)
                return;
            // ConstantPhysicalSize falls through to m_ScaleFactor, unlike Unity, which derives the
            // factor from Screen.dpi; render mode is not checked either, where Unity handles
            // world-space canvases separately.
            float factor = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float w = Screen.width / m_ReferenceResolution.x;
                float h = Screen.height / m_ReferenceResolution.y;
                switch (m_ScreenMatchMode)
                {
                    case ScreenMatchMode.Expand:
                        factor = Mathf.Min(w, h);
                        break;
                    case ScreenMatchMode.Shrink:
                        factor = Mathf.Max(w, h);
                        break;
                    default:
                        factor = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), m_MatchWidthOrHeight));
                        break;
                }
            }
            canvas.scaleFactor = factor;
        }
    }
}
