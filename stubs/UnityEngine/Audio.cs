// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: state holders; no sound is played, so a
// source's time stays where it is set.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() {}

        /// <summary>
        /// Always 0 in this stub, unlike Unity, which gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool isPlaying { get { return m_Playing; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; m_Time = 0f; }
        public void Pause() { m_Playing = false; }
        public void UnPause() { m_Playing = true; }
    }
}
