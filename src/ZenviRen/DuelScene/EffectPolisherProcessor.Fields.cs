using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class EffectPolisherProcessor
    {
        /// <summary>
        /// What a particle system was before polishing, to roll back to.
        /// </summary>
        struct OriginalProperty
        {
            public bool ActiveState;
            public int MaxParticles;
            public float EmissionRate;
            public ParticleSystem.Burst[] Bursts;
        }

        const float MinimumEmissionRateMultiplier = 0.3f;
        const float MinimumBurstMultiplier = 0.3f;

        /// <summary>
        /// Keeps a floor under the multipliers even when the settings do not ask for it.
        /// </summary>
        [SerializeField] bool ForceUseParticleMinimum;

        ParticleSystem[] particleSystems;
        OriginalProperty[] prevEffectProperties;
        float emissionRateMultiplier = 1f;
        float burstMultiplier = 1f;
    }
}
