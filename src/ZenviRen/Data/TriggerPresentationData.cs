using System.Collections.Generic;
using DG.Tweening;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// One effect of a presentation: the prefab's path, where it is placed, how it plays, the
    /// colour set that tints it (empty: as authored) and the sound that plays with it.
    /// </summary>
    public class TriggerPrefab
    {
        public string Prefab;
        public EffectPosition EffectLocation;
        public EffectType EffectType;
        public string ColorSetName;
        /// <summary>
        /// The sound group that plays with it (empty: none).
        /// </summary>
        public string SoundName;
        /// <summary>
        /// How far the effect is moved from where it is placed.
        /// </summary>
        public Vector3 Offset;
    }

    /// <summary>
    /// How one trigger is presented: the trigger shot factory's routine that builds it
    /// (FunctionName, "None" for no effect), its length, its named timings, effects and eases, the
    /// hit that its targets take and the projectile it fires.
    /// </summary>
    public class TriggerPresentationData
    {
        public string FunctionName;
        public float Duration;
        public Dictionary<string, float> TriggerTiming = new Dictionary<string, float>();
        public Dictionary<string, TriggerPrefab> TriggerPrefab = new Dictionary<string, TriggerPrefab>();
        public Dictionary<string, Ease> TriggerEasing = new Dictionary<string, Ease>();
        public CharacterHitData HitData = new CharacterHitData();
        public ProjectileData ProjectileData;
        /// <summary>
        /// The chance in percent that a hit lands (empty: always).
        /// </summary>
        public string ApplyingRate;

        public TriggerPresentationData()
        {
        }

        public TriggerPresentationData(string functionName)
        {
            FunctionName = functionName;
        }

        /// <summary>
        /// The named timing, or defaultValue when the data has none.
        /// </summary>
        public float TryGetTriggerTiming(string key, float defaultValue)
        {
            return TriggerTiming.GetOrDefault(key, defaultValue);
        }
    }
}
