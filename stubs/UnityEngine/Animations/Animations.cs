// Stand-in for Unity's UnityEngine.Animations playables: clip and mixer playables and the animation
// output. Their times advance in the graph; no pose is applied to the Animator.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;

        AnimationClipPlayable(PlayableHandle handle) { m_Handle = handle; }

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            PlayableData data = graph.NewPlayable();
            data.Clip = clip;
            if (clip != null && !clip.isLooping)
                data.Duration = clip.length;
            return new AnimationClipPlayable(new PlayableHandle(data));
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public AnimationClip GetAnimationClip() { return m_Handle.m_Data != null ? m_Handle.m_Data.Clip : null; }

        public static implicit operator Playable(AnimationClipPlayable playable) { return new Playable(playable.GetHandle()); }
        public static explicit operator AnimationClipPlayable(Playable playable) { return new AnimationClipPlayable(playable.GetHandle()); }
    }

    public struct AnimationMixerPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;

        AnimationMixerPlayable(PlayableHandle handle) { m_Handle = handle; }

        public static AnimationMixerPlayable Null { get { return new AnimationMixerPlayable(PlayableHandle.Null); } }

        /// <summary>
        /// The normalizeWeights argument is ignored in this stub, unlike Unity, where true makes
        /// the mixer's input weights sum to one.
        /// </summary>
        public static AnimationMixerPlayable Create(PlayableGraph graph, int inputCount = 0, bool normalizeWeights = false)
        {
            PlayableData data = graph.NewPlayable();
            PlayableExtensions.SetInputCountOf(data, inputCount);
            return new AnimationMixerPlayable(new PlayableHandle(data));
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public static implicit operator Playable(AnimationMixerPlayable playable) { return new Playable(playable.GetHandle()); }
        public static explicit operator AnimationMixerPlayable(Playable playable) { return new AnimationMixerPlayable(playable.GetHandle()); }
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        readonly PlayableOutputHandle m_Handle;

        AnimationPlayableOutput(PlayableOutputHandle handle) { m_Handle = handle; }

        public static AnimationPlayableOutput Null { get { return new AnimationPlayableOutput(PlayableOutputHandle.Null); } }

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            PlayableOutputData data = graph.NewOutput(name);
            data.Target = target;
            return new AnimationPlayableOutput(new PlayableOutputHandle(data));
        }

        public PlayableOutputHandle GetHandle() { return m_Handle; }

        public void SetTarget(Animator value)
        {
            if (m_Handle.m_Data != null)
                m_Handle.m_Data.Target = value;
        }

        public static implicit operator PlayableOutput(AnimationPlayableOutput output) { return new PlayableOutput(output.GetHandle()); }
    }
}
