// Stand-in for Unity's UnityEngine.Video.VideoPlayer: a state holder that keeps its source and output
// settings; no video is decoded or shown, so a clip has no frames.
using System;

namespace UnityEngine.Video
{
    /// <summary>
    /// Video enums plus a player that only stores its source and output settings and its play,
    /// pause and time state; no video is loaded or advanced.
    /// </summary>
    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4,
    }

    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitVertically = 1,
        FitHorizontally = 2,
        FitInside = 3,
        FitOutside = 4,
        Stretch = 5,
    }

    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public sealed class VideoClip : Object
    {
        internal VideoClip() {}

        /// <summary>
        /// These are fixed at zero in this stub, unlike Unity, where a clip reports its real
        /// length, frame count and frame rate.
        /// </summary>
        public double length { get { return 0.0; } }
        public ulong frameCount { get { return 0; } }
        public double frameRate { get { return 0.0; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [SerializeField] VideoSource m_Source;
        [SerializeField] VideoClip m_Clip;
        [SerializeField] string m_Url = string.Empty;
        [SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.RenderTexture;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_IsLooping;
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] double m_Time;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; m_Source = VideoSource.VideoClip; } }
        public string url { get { return m_Url; } set { m_Url = value ?? string.Empty; m_Source = VideoSource.Url; } }
        public VideoRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public VideoAspectRatio aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isLooping { get { return m_IsLooping; } set { m_IsLooping = value; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isPrepared { get { return false; } }
        public double time { get { return m_Time; } set { m_Time = value; } }
        public ulong frameCount { get { return m_Clip != null ? m_Clip.frameCount : 0; } }
        public float frameRate { get { return m_Clip != null ? (float)m_Clip.frameRate : 0f; } }
        public double length { get { return m_Clip != null ? m_Clip.length : 0.0; } }

        /// <summary>
        /// Prepare does nothing here, so isPrepared stays false and no event is ever raised; in
        /// Unity, Prepare loads the source and raises prepareCompleted.
        /// </summary>
        public void Prepare() {}
        public void Play() { m_Playing = true; m_Paused = false; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0.0; }
    }
}
