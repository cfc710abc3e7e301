using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class Character
    {
        /// <summary>
        /// The name of an effect object made for a trigger, and the start of its parts' names.
        /// </summary>
        public const string PREFAB_TRIGGER_KEY = "Trigger";

        /// <summary>
        /// Follows the key in the names of an effect's numbered pivots (key + this + index).
        /// </summary>
        public const string PREFAB_KEY_2ND_PIVOT = "_Pivot";

        /// <summary>
        /// Spawns the prefab on the character (under its figure), tinted with its colour set and
        /// named by key.
        /// </summary>
        public GameObject CreatePrefabObject(TriggerPrefab prefab, string key)
        {
            var obj = EffectPrefabPool.Spawn(prefab.Prefab, FigureTransform);
            if (!string.IsNullOrEmpty(prefab.ColorSetName))
            {
                ColorSelector.Set(obj, prefab.ColorSetName);
            }
            obj.name = key;
            return obj;
        }
    }
}
