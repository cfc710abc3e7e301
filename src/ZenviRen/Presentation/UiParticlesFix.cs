/*
 * Keeps a UI particle effect looking the same size as its canvas moves toward or away from the
 * camera. Start records the particle system's speed, shape, velocity, velocity-limit and noise
 * settings; OnDistanceChanged rescales each from those recorded values by the ratio of the current
 * camera distance to distanceBasis, which Reset sets in the editor. Because every rescale starts
 * from the recorded values, repeated calls from Update do not compound. Update rescales each frame
 * only when dynamicDistanceChanging is on.
 */
namespace ZenviRen.Presentation
{
    using System;
    using UiParticles;
    using UnityEngine;
    using UnityEngine.UI;

    [DisallowMultipleComponent]
    [RequireComponent(typeof(UiParticles))]
    public partial class UiParticlesFix : MonoBehaviour
    {
        /// <summary>
        /// World-space canvases use planeDistance; screen-space-camera canvases with a camera use
        /// the real distance from camera to this object; anything else, including a missing
        /// component or canvas, counts as 1.
        /// </summary>
        private float GetDistanceFromCamera(UiParticles uip)
        {
            if (uip == null || uip.canvas == null)
            {
                return 1.0f;
            }

            if (uip.canvas.renderMode == RenderMode.WorldSpace)
            {
                return uip.canvas.planeDistance;
            }

            if (uip.canvas.renderMode == RenderMode.ScreenSpaceCamera && uip.canvas.worldCamera != null)
            {
                return Vector3.Distance(uip.canvas.worldCamera.transform.position, gameObject.transform.position);
            }

            return 1.0f;
        }

        private void OnDistanceChanged()
        {
            // Example: distanceBasis 100 and current distance 200 give scale 2, doubling start
            // speed and shape scale and halving noise frequency.
            float scale = this.GetDistanceFromCamera(uip) / this.distanceBasis;
            // A scale this close to 1 leaves every setting untouched.
            if (Math.Abs(scale - 1.0f) < 1.4e-43f)
            {
                return;
            }

            Func<ParticleSystem.MinMaxCurve, ParticleSystem.MinMaxCurve> adjustMinMaxCurve = (ParticleSystem.MinMaxCurve c) =>
            {
                // Constant modes scale their values directly; any curve mode scales the curve
                // multiplier instead.
                if (c.mode == ParticleSystemCurveMode.Constant)
                {
                    c.constant *= scale;
                }
                else if (c.mode == ParticleSystemCurveMode.TwoConstants)
                {
                    c.constantMin *= scale;
                    c.constantMax *= scale;
                }
                else
                {
                    c.curveMultiplier *= scale;
                }

                return c;
            };

            {
                // Particle modules are structs, so each is read into a local and written back
                // through its property setters.
                var main = this.ps.main;
                main.startSpeed = adjustMinMaxCurve(this.oldStartSpeed);
            }

            {
                var shape = this.ps.shape;
                if (shape.enabled)
                {
                    shape = this.ps.shape;
                    shape.scale = this.oldShapeScale * scale;
                }
            }

            {
                var velocityOverLifetime = this.ps.velocityOverLifetime;
                if (velocityOverLifetime.enabled)
                {
                    velocityOverLifetime.x = adjustMinMaxCurve(this.oldVelocityOverLifetimeX);
                    velocityOverLifetime.y = adjustMinMaxCurve(this.oldVelocityOverLifetimeY);
                    velocityOverLifetime.z = adjustMinMaxCurve(this.oldVelocityOverLifetimeZ);
                }
            }

            {
                var limitVelocityOverLifetime = this.ps.limitVelocityOverLifetime;
                if (limitVelocityOverLifetime.enabled)
                {
                    // Only the limit form in use, single or per-axis, is rescaled.
                    if (limitVelocityOverLifetime.separateAxes == false)
                    {
                        limitVelocityOverLifetime.limit = adjustMinMaxCurve(this.oldLimitVelocityOverLifetime);
                    }
                    else
                    {
                        limitVelocityOverLifetime.limitX = adjustMinMaxCurve(this.oldLimitVelocityOverLifetimeX);
                        limitVelocityOverLifetime.limitY = adjustMinMaxCurve(this.oldLimitVelocityOverLifetimeY);
                        limitVelocityOverLifetime.limitZ = adjustMinMaxCurve(this.oldLimitVelocityOverLifetimeZ);
                    }
                }
            }

            {
                var noise = this.ps.noise;
                if (noise.enabled)
                {
                    if (noise.separateAxes == false)
                    {
                        noise.strength = adjustMinMaxCurve(this.oldNoiseStrength);
                    }
                    else
                    {
                        noise.strengthX = adjustMinMaxCurve(this.oldNoiseStrengthX);
                        noise.strengthY = adjustMinMaxCurve(this.oldNoiseStrengthY);
                        noise.strengthZ = adjustMinMaxCurve(this.oldNoiseStrengthZ);
                    }

                    // Frequency is divided rather than multiplied so the noise pattern stretches
                    // with the effect: scale 2 halves it.
                    noise.frequency = this.oldNoiseFrequency / scale;
                    noise.scrollSpeed = adjustMinMaxCurve(this.oldNoiseScrollSpeed);
                }
            }
        }

        /// <summary>
        /// Runs when the component is added or reset in the editor, so the camera distance at that
        /// moment becomes the basis where scale is 1.
        /// </summary>
        private void Reset()
        {
            var uip = gameObject.GetComponent<UiParticles>();

            this.distanceBasis = this.GetDistanceFromCamera(uip);

            uip.raycastTarget = false; // 버튼위에 영향주지 않기 위해서
        }

        private void Start()
        {
            this.ps = this.GetComponent<ParticleSystem>();
            this.uip = this.GetComponent<UiParticles>();

            // These recorded values are the baseline for every later rescale, so they must be read
            // before the first OnDistanceChanged below changes the live settings.
            this.oldShapeScale = this.ps.shape.scale;
            this.oldStartSpeed = this.ps.main.startSpeed;

            this.oldVelocityOverLifetimeX = this.ps.velocityOverLifetime.x;
            this.oldVelocityOverLifetimeY = this.ps.velocityOverLifetime.y;
            this.oldVelocityOverLifetimeZ = this.ps.velocityOverLifetime.z;
            this.oldLimitVelocityOverLifetime = this.ps.limitVelocityOverLifetime.limit;
            this.oldLimitVelocityOverLifetimeX = this.ps.limitVelocityOverLifetime.limitX;
            this.oldLimitVelocityOverLifetimeY = this.ps.limitVelocityOverLifetime.limitY;
            this.oldLimitVelocityOverLifetimeZ = this.ps.limitVelocityOverLifetime.limitZ;
            this.oldNoiseFrequency = this.ps.noise.frequency;
            this.oldNoiseStrength = this.ps.noise.strength;
            this.oldNoiseStrengthX = this.ps.noise.strengthX;
            this.oldNoiseStrengthY = this.ps.noise.strengthY;
            this.oldNoiseStrengthZ = this.ps.noise.strengthZ;
            this.oldNoiseScrollSpeed = this.ps.noise.scrollSpeed;

            this.OnDistanceChanged();
        }

        private void Update()
        {
            if (this.dynamicDistanceChanging)
            {
                this.OnDistanceChanged();
            }
        }
    }
}
