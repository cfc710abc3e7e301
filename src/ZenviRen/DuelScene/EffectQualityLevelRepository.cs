using System.Collections.Generic;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The particle systems kept for the normal quality and above, by name, from the table
    /// Data/EffectQualityLevel (a JSON list of names); with no table every system is available.
    /// </summary>
    public static class EffectQualityLevelRepository
    {
        static HashSet<string> highQualityOnly;

        public static bool IsAvailable(ParticleSystem particleSystem)
        {
            if (highQualityOnly == null)
            {
                var names = BundleResources.LoadJson<List<string>>("Data/EffectQualityLevel");
                highQualityOnly = names != null ? new HashSet<string>(names) : new HashSet<string>();
            }

            return !(GraphicsConfig.BelowNormalQuality && highQualityOnly.Contains(particleSystem.name));
        }
    }
}
