using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.CommonTools
{
    /// <summary>
    /// Plays an effect tinted with a colour set (ColorSelector), the way EffectTool plays it
    /// untinted.
    /// </summary>
    public static class ColorizeTool
    {
        /// <summary>
        /// Plays the effect once at the position and rotation, tinted with the colour set (empty:
        /// as authored).
        /// </summary>
        public static GameObject PlayOnce(string effectPrefabName, Vector3 position, Quaternion rotation, string colorSetName)
        {
            var effect = EffectTool.PlayOnce(effectPrefabName, position, rotation);
            if (effect != null && !string.IsNullOrEmpty(colorSetName))
            {
                ColorSelector.Set(effect, colorSetName);
            }
            return effect;
        }
    }
}
