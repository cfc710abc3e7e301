namespace ZenviRen.Presentation
{
    using UiParticles;
    using UnityEngine;

    public partial class UiParticlesFix
    {
        /// <summary>
        /// The camera distance the effect was authored at, and whether the scale follows the
        /// camera every frame.
        /// </summary>
        [SerializeField] private float distanceBasis = 1.0f;
        [SerializeField] private bool dynamicDistanceChanging;

        private ParticleSystem ps;
        private UiParticles uip;

        // The particle system's own values, read once in Start; every scaling starts from them.
        private Vector3 oldShapeScale;
        private ParticleSystem.MinMaxCurve oldStartSpeed;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeX;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeY;
        private ParticleSystem.MinMaxCurve oldVelocityOverLifetimeZ;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetime;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeX;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeY;
        private ParticleSystem.MinMaxCurve oldLimitVelocityOverLifetimeZ;
        private float oldNoiseFrequency;
        private ParticleSystem.MinMaxCurve oldNoiseStrength;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthX;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthY;
        private ParticleSystem.MinMaxCurve oldNoiseStrengthZ;
        private ParticleSystem.MinMaxCurve oldNoiseScrollSpeed;
    }
}
