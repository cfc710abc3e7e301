using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Loads a card's effects before its presentation needs them: one pooled copy of each effect
    /// prefab of its attacks and of its triggers' presentations.
    /// </summary>
    public static class EffectPreload
    {
        public static void TryLoadCardEffects(string cardName)
        {
            var data = CardDataRepository.GetCardPresentationData(cardName);
            var paths = new HashSet<string>();
            foreach (var combat in data.Combat.Values)
            {
                AddPaths(paths, combat.Prefab.Values);
            }

            foreach (var trigger in data.Triggers.Values)
            {
                var triggerData = CardDataRepository.GetTriggerPresentationData(trigger.GetPresentationName());
                if (triggerData != null)
                {
                    AddPaths(paths, triggerData.TriggerPrefab.Values);
                }
            }

            foreach (var path in paths)
            {
                EffectPrefabPool.PreparePool(path, 1);
            }
        }

        private static void AddPaths(HashSet<string> paths, IEnumerable<TriggerPrefab> prefabs)
        {
            foreach (var prefab in prefabs)
            {
                if (!string.IsNullOrEmpty(prefab.Prefab) && prefab.EffectType != EffectType.None)
                {
                    paths.Add(prefab.Prefab);
                }
            }
        }
    }
}
