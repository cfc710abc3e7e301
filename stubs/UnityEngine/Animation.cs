// Stand-in for Unity's animation types: clips, events, the legacy Animation component and the
// Animator. State holders: they keep what is set and let time pass; no pose is computed.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public class Motion : Object
    {
        public virtual bool isLooping { get { return false; } }
    }

    public sealed class AnimationClip : Motion
    {
        float m_Length;
        float m_FrameRate = 60f;
        bool m_Looping;
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() {}

        /// <summary>
        /// Always 0 here, since nothing in this stub sets m_Length; Unity's gives the clip's
        /// duration. So a state of this clip stops on its first advance.
        /// </summary>
        public float length { get { return m_Length; } }
        public float frameRate { get { return m_FrameRate; } set { m_FrameRate = value; } }
        /// <summary>
        /// Always false here, since nothing sets m_Looping; Unity's follows the clip's loop
        /// setting.
        /// </summary>
        public override bool isLooping { get { return m_Looping; } }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    internal enum AnimationEventSource
    {
        NoSource = 0,
        Legacy = 1,
        Animator = 2,
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
        public string functionName = string.Empty;
        public float time;
        public SendMessageOptions messageOptions;
        [NonSerialized] internal AnimationEventSource m_Source;
        [NonSerialized] internal AnimationState m_StateSender;
        [NonSerialized] internal AnimatorStateInfo m_AnimatorStateInfo;
        [NonSerialized] internal AnimatorClipInfo m_AnimatorClipInfo;

        public AnimationEvent() {}

        public bool isFiredByLegacy { get { return m_Source == AnimationEventSource.Legacy; } }

        public AnimationState animationState
        {
            get
            {
                if (!isFiredByLegacy)
                    Debug.LogError("AnimationEvent was not fired by Animation component, you shouldn't use AnimationEvent.animationState");
                return m_StateSender;
            }
        }

        public AnimatorStateInfo animatorStateInfo
        {
            get
            {
                if (m_Source != AnimationEventSource.Animator)
                    Debug.LogError("AnimationEvent was not fired by Animator component, you shouldn't use AnimationEvent.animatorStateInfo");
                return m_AnimatorStateInfo;
            }
        }

        public AnimatorClipInfo animatorClipInfo
        {
            get
            {
                if (m_Source != AnimationEventSource.Animator)
                    Debug.LogError("AnimationEvent was not fired by Animator component, you shouldn't use AnimationEvent.animatorClipInfo");
                return m_AnimatorClipInfo;
            }
        }
    }

    public sealed class AnimationState
    {
        readonly AnimationClip m_Clip;
        readonly string m_Name;
        internal float m_Time;
        internal bool m_Enabled;

        internal AnimationState(AnimationClip clip, string name)
        {
            m_Clip = clip;
            m_Name = name;
        }

        public AnimationClip clip { get { return m_Clip; } }
        public string name { get { return m_Name; } }
        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
    }

    // The legacy Animation component: its playing state's time advances with the frames; a clip
    // that does not loop stops at its end.
    public sealed class Animation : Behaviour
    {
        AnimationClip m_Clip;
        bool m_PlayAutomatically = true;
        [NonSerialized] readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public bool isPlaying { get { return m_States.Exists(s => s.m_Enabled); } }

        /// <summary>
        /// Only m_Clip can get a state here, created on first lookup; Unity's component also has
        /// states for the clips added to it.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = m_States.Find(s => s.name == name);
                if (state == null && m_Clip != null && m_Clip.name == name)
                {
                    state = new AnimationState(m_Clip, name);
                    m_States.Add(state);
                }
                return state;
            }
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState s in m_States)
                s.m_Enabled = false;
            state.m_Enabled = true;
            state.m_Time = 0f;
            EngineCore.TrackAnimated(this);
            return true;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = m_States.Find(s => s.name == name);
            return state != null && state.m_Enabled;
        }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in m_States)
            {
                if (!s.m_Enabled)
                    continue;
                s.m_Time += deltaTime;
                if (s.m_Time >= s.length && (s.clip == null || !s.clip.isLooping))
                {
                    s.m_Enabled = false;
                    s.m_Time = 0f;
                }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        [NonSerialized] internal AnimationClip[] m_Clips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return m_Clips; } }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_FullPath;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;

        public AnimationClip clip { get { return m_Clip; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
    }

    // The Animator keeps the state it was told to play; the state's time advances with the frames.
    // With no controller asset, a state's length is taken as one second, as for a state without
    // motion.
    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        [NonSerialized] readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        [NonSerialized] int m_StateHash;
        [NonSerialized] float m_StateTime;
        [NonSerialized] PlayableGraph m_Graph;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public PlayableGraph playableGraph
        {
            get
            {
                if (!m_Graph.IsValid())
                    m_Graph = PlayableGraph.Create(name);
                return m_Graph;
            }
        }

        // Unity's hash of a state or parameter name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        /// <summary>
        /// Always null here, since nothing adds to m_Behaviours; Unity's returns the first matching
        /// behaviour on the controller's states.
        /// </summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in m_Behaviours)
            {
                if (b is T t)
                    return t;
            }
            return null;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

        /// <summary>
        /// layer is ignored here, as is layerIndex in GetCurrentAnimatorStateInfo; Unity plays and
        /// reports states per layer, while this stub keeps one state for all layers.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_StateHash = stateNameHash;
            m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            EngineCore.TrackAnimated(this);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo
            {
                m_Name = m_StateHash,
                m_FullPath = m_StateHash,
                m_NormalizedTime = m_StateTime,
                m_Length = 1f,
            };
        }

        public void Update(float deltaTime)
        {
            m_StateTime += deltaTime * m_Speed;
        }
    }
}
