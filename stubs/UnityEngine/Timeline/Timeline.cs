// Stand-in for Unity's Timeline package (UnityEngine.Timeline): timeline, track and clip assets that
// keep their clips and make their playables; the director in the Playables stand-in plays them.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        AutoScale = 40,
        All = -1,
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public readonly bool allowAutoCreate;

        public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) {}
        public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate)
        {
            inspectedType = clipClass;
            this.allowAutoCreate = allowAutoCreate;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        public readonly TimelineAsset.MediaType m_MediaType;

        public TrackMediaTypeAttribute(TimelineAsset.MediaType mt) { m_MediaType = mt; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        readonly Color m_Color;

        public TrackColorAttribute(float r, float g, float b) { m_Color = new Color(r, g, b); }

        public Color color { get { return m_Color; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [Serializable]
    public class TimelineClip
    {
        [SerializeField] double m_Start;
        [SerializeField] double m_ClipIn;
        [SerializeField] Object m_Asset;
        [SerializeField] double m_Duration;
        [SerializeField] double m_TimeScale = 1.0;
        [SerializeField] string m_DisplayName;
        [SerializeField] AnimationClip m_AnimationCurves;

        public double start { get { return m_Start; } set { m_Start = Math.Max(0.0, value); } }
        public double duration { get { return m_Duration; } set { m_Duration = Math.Max(0.0, value); } }
        public double end { get { return m_Start + m_Duration; } }
        public double clipIn { get { return m_ClipIn; } set { m_ClipIn = Math.Max(0.0, value); } }
        public double timeScale { get { return m_TimeScale; } set { m_TimeScale = value; } }
        public string displayName { get { return m_DisplayName; } set { m_DisplayName = value; } }
        public Object asset { get { return m_Asset; } set { m_Asset = value; } }
        public AnimationClip curves { get { return m_AnimationCurves; } }
    }

    [Serializable]
    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] bool m_Muted;
        [SerializeField] List<TimelineClip> m_Clips = new List<TimelineClip>();

        public bool muted { get { return m_Muted; } set { m_Muted = value; } }

        public IEnumerable<TimelineClip> GetClips() { return m_Clips.ToArray(); }

        public override double duration
        {
            get
            {
                double end = 0.0;
                foreach (TimelineClip clip in m_Clips)
                    end = Math.Max(end, clip.end);
                return end;
            }
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Create(graph, inputCount);
        }

        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            var asset = clip.asset as IPlayableAsset;
            return asset != null ? asset.CreatePlayable(graph, gameObject) : Playable.Null;
        }

        // The track's mixer with one input per clip, each clip playable running while the track time is
        // inside the clip.
        internal Playable CreateTrackPlayable(PlayableGraph graph, GameObject go)
        {
            Playable mixer = CreateTrackMixer(graph, go, m_Clips.Count);
            if (!mixer.IsValid())
                return mixer;
            for (int i = 0; i < m_Clips.Count; i++)
            {
                Playable p = CreatePlayable(graph, go, m_Clips[i]);
                if (!p.IsValid())
                    continue;
                graph.Connect(p, 0, mixer, i);
                // A clip plays only while the timeline is inside it.
                p.Pause();
            }
            return mixer;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return CreateTrackPlayable(graph, go);
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                var binding = new PlayableBinding { m_StreamName = name, m_SourceObject = this };
                var attr = (TrackBindingTypeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TrackBindingTypeAttribute), true);
                binding.m_OutputTargetType = attr != null ? attr.type : null;
                return new[] { binding };
            }
        }
    }

    [Serializable]
    public class TimelineAsset : PlayableAsset, ITimelineClipAsset
    {
        public enum MediaType
        {
            Animation = 0,
            Audio = 1,
            Texture = 2,
            Video = 2,
            Script = 3,
            Hybrid = 4,
            Group = 5,
        }

        [SerializeField] List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override double duration
        {
            get
            {
                // The duration is always the end of the longest track; a Unity timeline can also
                // be set to a fixed length.
                double end = 0.0;
                foreach (TrackAsset track in m_Tracks)
                    end = Math.Max(end, track.duration);
                return end;
            }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                var list = new List<PlayableBinding>();
                foreach (TrackAsset track in m_Tracks)
                    list.AddRange(track.outputs);
                return list;
            }
        }

        // A root playable whose time is the timeline's; each unmuted track's mixer gets its own output,
        // and a clip's playable plays only while the timeline time is inside the clip.
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            ScriptPlayable<TimelinePlayable> root = ScriptPlayable<TimelinePlayable>.Create(graph);
            root.GetHandle().m_Data.Duration = duration;
            PlayableDirector director = go != null ? go.GetComponent<PlayableDirector>() : null;
            TimelinePlayable behaviour = root.GetBehaviour();
            ScriptPlayableOutput rootOutput = ScriptPlayableOutput.Create(graph, name);
            rootOutput.SetSourcePlayable(root);
            foreach (TrackAsset track in m_Tracks)
            {
                if (track.muted)
                    continue;
                Playable mixer = track.CreateTrackPlayable(graph, go);
                if (!mixer.IsValid())
                    continue;
                ScriptPlayableOutput output = ScriptPlayableOutput.Create(graph, track.name);
                output.SetSourcePlayable(mixer);
                output.GetHandle().m_Data.Target = director != null ? director.GetGenericBinding(track) : null;
                behaviour.m_Tracks.Add(new KeyValuePair<TrackAsset, Playable>(track, mixer));
            }
            return root;
        }
    }

    // The timeline's root: sets each clip's weight, time and play state from the timeline time.
    internal sealed class TimelinePlayable : PlayableBehaviour
    {
        internal readonly List<KeyValuePair<TrackAsset, Playable>> m_Tracks = new List<KeyValuePair<TrackAsset, Playable>>();

        public override void PrepareFrame(Playable playable, FrameData info)
        {
            double t = playable.GetTime();
            foreach (KeyValuePair<TrackAsset, Playable> pair in m_Tracks)
            {
                Playable mixer = pair.Value;
                if (!mixer.IsValid())
                    continue;
                int i = 0;
                foreach (TimelineClip clip in pair.Key.GetClips())
                {
                    if (i >= mixer.GetInputCount())
                        break;
                    PlayableData input = mixer.GetHandle().m_Data.Inputs[i];
                    // A clip's weight here is only ever 1 inside it and 0 outside it. There is no
                    // ease, blend or extrapolation as Unity's clips have, so a clip simply stops
                    // at its end and its neighbours never mix.
                    bool active = t >= clip.start && t < clip.end;
                    mixer.SetInputWeight(i, active ? 1f : 0f);
                    if (input != null && !input.Destroyed)
                    {
                        var p = new Playable(input);
                        if (active)
                        {
                            p.SetTime((t - clip.start) * clip.timeScale + clip.clipIn);
                            p.Play();
                        }
                        else
                        {
                            p.Pause();
                        }
                    }
                    i++;
                }
            }
        }
    }
}
