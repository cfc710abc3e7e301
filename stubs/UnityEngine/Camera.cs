// Stand-in for Unity's UnityEngine.Camera: a state holder with the projection math that the code reads
// back (world, screen and viewport points); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default = 0,
        Perspective = 1,
        Orthographic = 2,
        CustomAxis = 3,
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        [SerializeField] bool m_AllowHDR = true;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture m_TargetTexture;

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                {
                    if (c.gameObject.tag == "MainCamera")
                        return c;
                }
                // With no active camera tagged MainCamera, this stub gives a placeholder camera,
                // unlike Unity, which returns null.
                return Placeholders.MainCamera();
            }
        }

        /// <summary>
        /// This stub keeps the last camera passed to SetupCurrent, unlike Unity, which sets this
        /// only while a camera renders and gives null otherwise.
        /// </summary>
        public static Camera current { get { return s_Current; } }

        // The enabled cameras of active objects.
        public static Camera[] allCameras
        {
            get
            {
                s_Cameras.RemoveAll(c => c == null);
                return s_Cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
            }
        }

        internal Camera() { s_Cameras.Add(this); }

        internal static void ResetAll()
        {
            s_Cameras.Clear();
            s_Current = null;
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public bool allowHDR { get { return m_AllowHDR; } set { m_AllowHDR = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public int pixelWidth { get { return (int)(TargetWidth * m_Rect.width); } }
        public int pixelHeight { get { return (int)(TargetHeight * m_Rect.height); } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, pixelWidth, pixelHeight); } }
        [NonSerialized] float m_Aspect = -1f;

        // The target's aspect unless the game has set one.
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_Aspect = value; }
        }

        public TransparencySortMode transparencySortMode { get { return m_TransparencySortMode; } set { m_TransparencySortMode = value; } }

        [SerializeField] TransparencySortMode m_TransparencySortMode;
        static Camera s_Current;

        // The camera being rendered: the one set up last (nothing renders on its own).
        public static void SetupCurrent(Camera cur) { s_Current = cur; }

        float TargetWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        float TargetHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        // The nothing-drawn stand-in renders no pixels.
        public void Render() {}

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                // Camera space looks down -z, as the engine's does.
                Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
                return flip * transform.worldToLocalMatrix;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Orthographic)
                {
                    float h = m_OrthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
            float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
            Vector3 near = inverse.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
            Vector3 far = inverse.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
            Vector3 origin = transform.position;
            Vector3 forward = transform.forward;
            Vector3 dir = far - near;
            float along = Vector3.Dot(dir, forward);
            if (Mathf.Approximately(along, 0f))
                return near;
            // The point at the given distance along the camera's forward axis.
            float t = (position.z - Vector3.Dot(near - origin, forward)) / along;
            return near + dir * t;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}
