/*
 * Holds an effect controller's state: serialized speed and self-destroy flag, duration, time
 * scale, elapsed time, completion, and nested controllers over a particle system array or a
 * PlayableDirector with its own time scale.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Presentation
{
    public partial class EffectController
    {
        [SerializeField] private float speed = 1f;
        [SerializeField] private bool selfDestroyAfterComplete;

        private float duration;
        private float timeScale = 1f;
        private bool completed;
        private float elapsedTime;
        private ParticlesSubController subController;

        private partial class ParticlesSubController
        {
            private readonly ParticleSystem[] particles;
        }

        private partial class TimelineSubController
        {
            private float timeScale;
            private readonly PlayableDirector director;
        }
    }
}
