// Stand-in for Unity's UnityEngine.Canvas and CanvasRenderer: state holders; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_RenderMode;
        float m_ScaleFactor = 1f;
        int m_SortingOrder;
        bool m_OverrideSorting;
        float m_PlaneDistance = 100f;
        float m_ReferencePixelsPerUnit = 100f;
        Camera m_WorldCamera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    var c = (Canvas)t.gameObject.FindComponent(typeof(Canvas));
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        // Layout and rendering are not run by the stand-in.
        public static void ForceUpdateCanvases() {}
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        float m_Alpha = 1f;

        public void SetColor(Color color) { m_Color = color; }
        public void SetAlpha(float alpha) { m_Alpha = alpha; }
        /// <summary>
        /// Clear does nothing in this stub, whereas Unity's CanvasRenderer.Clear removes the
        /// geometry cached on the renderer.
        /// </summary>
        public void Clear() {}
    }
}
