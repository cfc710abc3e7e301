using System.Collections;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Loads a card's effects before its presentation needs them: one pooled copy of each effect
    /// prefab of its attacks and of its triggers' presentations.
    /// </summary>
    public static class EffectPreload
    {
        /// <summary>
        /// What PreloadAsync loads the effects of: a scene, a leader or a card.
        /// </summary>
        public enum Source
        {
            Scene,
            Leader,
            Card,
        }

        /// <summary>
        /// Loads the effects of the leader's or the card's presentation (a leader is a card row
        /// too); a scene's effects come with its own prefabs, so there is none to load ahead.
        /// </summary>
        public static IEnumerator PreloadAsync(Source source, string name)
        {
            if (source != Source.Scene)
            {
                TryLoadCardEffects(name);
            }
            yield break;
        }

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

        /// <summary>
        /// Loads only the effects of the card's attacks.
        /// </summary>
        public static void TryLoadCardCombatEffects(string cardName)
        {
            var paths = new HashSet<string>();
            foreach (var combat in CardDataRepository.GetCardPresentationData(cardName).Combat.Values)
            {
                AddPaths(paths, combat.Prefab.Values);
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
