/*
 * Scales the particle effects under this object according to the graphics settings. Awake
 * snapshots each child ParticleSystem, inactive ones included: its active state, max particles,
 * constant emission rate and bursts. It also registers with GameSystem so the [Handler] method
 * receives config-change broadcasts. On enable, and whenever the EffectPolishing setting changes,
 * the snapshot is restored and Process reapplies. Process deactivates systems that
 * EffectQualityLevelRepository reports unavailable and multiplies emission rate, burst counts and
 * max particles. The snapshot must be taken before any scaling, because every rollback restores
 * from it.
 */
using ZenviRen.CommonTools;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    [DisallowMultipleComponent]
    public partial class EffectPolisherProcessor : MonoBehaviour
    {
        private void Awake()
        {
            // Passing true includes inactive children. prevEffectProperties is indexed in parallel
            // with this array.
            particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            prevEffectProperties = new OriginalProperty[particleSystems.Length];

            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem targetParticle = particleSystems[i];
                ParticleSystem.EmissionModule emissionModule = targetParticle.emission;

                prevEffectProperties[i].ActiveState = targetParticle.GetActiveSelf();
                prevEffectProperties[i].MaxParticles = targetParticle.main.maxParticles;
                // Only the constant of rateOverTime is kept, so a rollback turns a curve-mode rate
                // into a plain constant.
                prevEffectProperties[i].EmissionRate = emissionModule.rateOverTime.constant;
                prevEffectProperties[i].Bursts = new ParticleSystem.Burst[emissionModule.burstCount];
                emissionModule.GetBursts(prevEffectProperties[i].Bursts);
            }

            GameSystem.RegisterObject(this);
        }

        private void OnEnable()
        {
            // Multipliers scale the current values, not the snapshot, so emissions roll back
            // first and each re-enable scales from the original values. Example: a rate of 20 at
            // 0.5 becomes 10 every time.
            RollBackEmissions();
            Process(ForceUseParticleMinimum);
        }

        private void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }

        public void Process(bool forceUseParticleMinimum = false)
        {
            // With EffectPolishing off, nothing is scaled and the values stay as last rolled back.
            bool isEnabled = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.EffectPolishing).GetValueBool();
            if (isEnabled)
            {
                bool useParticleMinimum = forceUseParticleMinimum || GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.UseParticleMinimum).GetValueBool();

                emissionRateMultiplier = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.EmissionRate).GetValueFloat();
                // With the minimum in force, a configured multiplier of 0 is raised to
                // MinimumEmissionRateMultiplier, and burstMultiplier gets the same treatment just
                // below.
                emissionRateMultiplier = useParticleMinimum ? Mathf.Max(emissionRateMultiplier, MinimumEmissionRateMultiplier) : emissionRateMultiplier;

                burstMultiplier = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.BurstRate).GetValueFloat();
                burstMultiplier = useParticleMinimum ? Mathf.Max(burstMultiplier, MinimumBurstMultiplier) : burstMultiplier;

                PolishShaders();
                PolishEmissions(emissionRateMultiplier, burstMultiplier);
            }
        }

        private void PolishEmissions(float emissionRateMultiplier, float burstMultiplier)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem targetParticle = particleSystems[i];
                // Only when both multipliers are at or below 0 is every system stopped and
                // cleared. Otherwise any stopped system is played again, including one that ended
                // on its own. The scaling below still runs in both cases.
                if (emissionRateMultiplier <= 0 && burstMultiplier <= 0)
                {
                    targetParticle.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                    targetParticle.Clear(false);
                }
                else if (targetParticle.isStopped)
                {
                    targetParticle.Play(false);
                }

                ParticleSystem.EmissionModule emission = targetParticle.emission;
                if (emission.enabled)
                {
                    ParticleSystem.MinMaxCurve rateOverTime = emission.rateOverTime;
                    // MinMaxCurve and Burst are structs, so the edited copies only take effect
                    // once written back through SetBursts and the rateOverTime assignment.
                    rateOverTime.constant = rateOverTime.constant * (float)emissionRateMultiplier;

                    ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[emission.burstCount];
                    emission.GetBursts(bursts);
                    for (int j = 0; j < bursts.Length; j++)
                    {
                        // Bursts that had a maxCount of 0 at snapshot stay at 0. Others scale with
                        // a floor of 1: for example, 3 × 0.2 gives 1, and 10 × 0.25 gives 2 after
                        // the short cast.
                        if (prevEffectProperties[i].Bursts[j].maxCount != 0)
                        {
                            bursts[j].minCount = (short)Mathf.Max(1, bursts[j].minCount * burstMultiplier);
                            bursts[j].maxCount = (short)Mathf.Max(1, bursts[j].maxCount * burstMultiplier);
                        }
                    }
                    emission.SetBursts(bursts);

                    emission.rateOverTime = rateOverTime;
                }

                ParticleSystem.MainModule main = targetParticle.main;
                if (prevEffectProperties[i].MaxParticles != 0)
                {
                    // Max particles scale by the burst multiplier, not the emission one. For
                    // example, 1000 × 0.3 gives 300, never below 1. A snapshot of 0 is left alone.
                    main.maxParticles = (int)Mathf.Max(1, main.maxParticles * burstMultiplier);
                }
            }
        }

        private void PolishShaders()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem targetParticle = particleSystems[i];
                if (!EffectQualityLevelRepository.IsAvailable(targetParticle))
                {
                    // Systems deactivated here return only through RollBackShaders, which OnEnable
                    // does not call.
                    targetParticle.SetActive(false);
                }
            }
        }

        private void RollBackEmissions()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem.EmissionModule emission = particleSystems[i].emission;
                if (emission.enabled)
                {
                    emission.rateOverTime = new ParticleSystem.MinMaxCurve(prevEffectProperties[i].EmissionRate);
                    if (prevEffectProperties[i].Bursts != null)
                        emission.SetBursts(prevEffectProperties[i].Bursts);
                }

                ParticleSystem.MainModule main = particleSystems[i].main;
                // Max particles are restored even when emission is disabled, since a later Process
                // scales them regardless.
                main.maxParticles = prevEffectProperties[i].MaxParticles;
            }
        }

        private void RollBackShaders()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem targetParticle = particleSystems[i];
                if (targetParticle.GetActiveSelf() != prevEffectProperties[i].ActiveState)
                {
                    targetParticle.SetActive(prevEffectProperties[i].ActiveState);
                }
            }
        }

        #region Message handlers
        [Handler]
        private void OnMessage(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            // Only EffectPolishing changes trigger a reapply. Changes to EmissionRate, BurstRate
            // or UseParticleMinimum alone take effect on the next enable or EffectPolishing
            // change.
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.EffectPolishing)
            {
                RollBackShaders();
                RollBackEmissions();

                Process(ForceUseParticleMinimum);
            }
        }
        #endregion Message handlers
    }
}
