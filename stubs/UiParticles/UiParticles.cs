// Stand-in for the UiParticles library: a UI graphic that shows the particle system beside it; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace UiParticles
{
    [RequireComponent(typeof(ParticleSystem))]
    public class UiParticles : MaskableGraphic
    {
        private ParticleSystem particleSystem;

        // The particle system that this graphic shows.
        public ParticleSystem ParticleSystem
        {
            get
            {
                if (particleSystem == null) particleSystem = GetComponent<ParticleSystem>();
                return particleSystem;
            }
        }
    }
}
