// Stand-in for Unity's UnityEngine.Playables PlayableDirector, PlayableAsset and PlayableBinding: the
// director keeps its asset, bindings and time; while it plays, its time advances with the player loop
// and its graph (the asset's playable) is evaluated. No pose, sound or picture is produced.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        double duration { get; }
        IEnumerable<PlayableBinding> outputs { get; }
    }

    public struct PlayableBinding
    {
        public static readonly PlayableBinding[] None = new PlayableBinding[0];
        public static readonly double DefaultDuration = double.PositiveInfinity;

        internal string m_StreamName;
        internal Object m_SourceObject;
        internal Type m_OutputTargetType;

        public string streamName { get { return m_StreamName; } set { m_StreamName = value; } }
        public Object sourceObject { get { return m_SourceObject; } set { m_SourceObject = value; } }
        public Type outputTargetType { get { return m_OutputTargetType; } }
    }

    [Serializable]
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration { get { return PlayableBinding.DefaultDuration; } }

        public virtual IEnumerable<PlayableBinding> outputs { get { return PlayableBinding.None; } }
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] ScriptableObject m_PlayableAsset;
        [SerializeField] DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;

        [NonSerialized] readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        [NonSerialized] PlayableGraph m_Graph;
        [NonSerialized] Playable m_Root;
        [NonSerialized] double m_Time;
        [NonSerialized] PlayState m_State = PlayState.Paused;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset as PlayableAsset; }
            set
            {
                if (m_PlayableAsset == value)
                    return;
                m_PlayableAsset = value;
                DestroyGraph();
            }
        }

        public DirectorUpdateMode timeUpdateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }
        public PlayState state { get { return m_State; } }
        public PlayableGraph playableGraph { get { return m_Graph; } }

        public double duration
        {
            get
            {
                PlayableAsset asset = playableAsset;
                if (asset == null)
                    return 0.0;
                double d = asset.duration;
                return double.IsInfinity(d) ? 0.0 : d;
            }
        }

        public double time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
                if (m_Root.IsValid())
                    m_Root.SetTime(value);
            }
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (ReferenceEquals(key, null))
                return;
            m_Bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            if (ReferenceEquals(key, null))
                return null;
            return m_Bindings.TryGetValue(key, out Object value) ? value : null;
        }

        void BuildGraph()
        {
            PlayableAsset asset = playableAsset;
            if (asset == null)
                return;
            m_Graph = PlayableGraph.Create(name);
            // The director advances its own graph, whatever its update mode.
            m_Graph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            try
            {
                m_Root = asset.CreatePlayable(m_Graph, gameObject);
            }
            catch (Exception e)
            {
                Debug.LogException(e, this);
                m_Root = Playable.Null;
            }
            if (m_Root.IsValid())
                m_Root.SetTime(m_Time);
            if (m_Root.IsValid() && m_Graph.Data.Outputs.Count == 0)
            {
                ScriptPlayableOutput output = ScriptPlayableOutput.Create(m_Graph, name);
                output.SetSourcePlayable(m_Root);
            }
        }

        void DestroyGraph()
        {
            if (m_Graph.IsValid())
                m_Graph.Destroy();
            m_Graph = new PlayableGraph();
            m_Root = Playable.Null;
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (playableAsset == null)
                return;
            if (!m_Graph.IsValid())
                BuildGraph();
            if (m_Graph.IsValid() && !m_Graph.IsPlaying())
                m_Graph.Play();
            bool wasPlaying = m_State == PlayState.Playing;
            m_State = PlayState.Playing;
            EngineCore.TrackAnimated(this);
            if (!wasPlaying && played != null)
                played(this);
        }

        public void Pause()
        {
            if (m_State != PlayState.Playing)
                return;
            m_State = PlayState.Paused;
            if (paused != null)
                paused(this);
        }

        public void Resume()
        {
            if (m_State == PlayState.Playing || !m_Graph.IsValid())
                return;
            m_State = PlayState.Playing;
            EngineCore.TrackAnimated(this);
        }

        public void Stop()
        {
            bool hadGraph = m_Graph.IsValid();
            m_State = PlayState.Paused;
            DestroyGraph();
            m_Time = 0.0;
            if (hadGraph && stopped != null)
                stopped(this);
        }

        public void Evaluate()
        {
            if (!m_Graph.IsValid())
                BuildGraph();
            if (!m_Graph.IsValid())
                return;
            if (m_Root.IsValid())
                m_Root.SetTime(m_Time);
            m_Graph.Evaluate(0f);
        }

        // Called by the player loop after Update while the director plays.
        internal void Advance(float gameDelta, float unscaledDelta)
        {
            if (m_State != PlayState.Playing || m_UpdateMode == DirectorUpdateMode.Manual)
                return;
            // DSPClock mode falls through to the scaled game delta here, unlike Unity, where a
            // director in DSPClock mode follows the audio system's DSP clock; only
            // UnscaledGameTime takes the unscaled delta.
            float dt = m_UpdateMode == DirectorUpdateMode.UnscaledGameTime ? unscaledDelta : gameDelta;
            double speed = m_Root.IsValid() ? m_Root.GetHandle().m_Data.Speed : 1.0;
            m_Time += dt * speed;
            double end = duration;
            // At the end the director stops (the engine's default wrap mode, None).
            if (m_Time >= end)
            {
                m_Time = end;
                Evaluate();
                Stop();
                return;
            }
            if (m_Graph.IsValid())
            {
                if (m_Root.IsValid())
                    m_Root.SetTime(m_Time - dt * speed);
                m_Graph.Evaluate(dt);
            }
        }
    }
}
