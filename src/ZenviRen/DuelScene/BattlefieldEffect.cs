/*
 * Shows and hides the looping effects laid over the board, keyed by prefab path. Each Show handler
 * spawns its prefab through EffectTool.PlayLoop, under the background or under frontLayers, and
 * records it in shown. The matching Hide handler removes that entry and destroys the object. The
 * constructor registers the instance with GameSystem, so an owner must call UnregisterSelf to tear
 * down whatever is still shown and stop receiving messages.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The effects laid over the whole battlefield by the turn's field (flames, frost, Loki's
    /// noise): each is shown over the background until its hide message, one of a kind at a time.
    /// It listens from its making until UnregisterSelf.
    /// </summary>
    public class BattlefieldEffect
    {
        /// <summary>
        /// The paths also serve as keys in shown, so at most one live instance of each effect
        /// exists at a time.
        /// </summary>
        const string FlamePrefabPath = "Prefabs/FX/Fx_Duel_Battlefield_Flame";
        const string FrozenPrefabPath = "Prefabs/FX/Fx_Duel_Battlefield_Frozen";
        const string LokiNoisePrefabPath = "Prefabs/FX/Fx_Duel_Battlefield_LokiNoise";

        readonly BattlefieldBackground background;
        readonly Transform frontLayers;
        /// <summary>
        /// Maps a prefab path to its live instance. An entry can point at an object Unity has
        /// already destroyed, which compares equal to null; Show and UnregisterSelf both check for
        /// that.
        /// </summary>
        readonly Dictionary<string, GameObject> shown = new Dictionary<string, GameObject>();

        public BattlefieldEffect(BattlefieldBackground background, Transform frontLayers)
        {
            this.background = background;
            this.frontLayers = frontLayers;
            GameSystem.RegisterObject(this);
        }

        public void UnregisterSelf()
        {
            // Entries whose object was destroyed elsewhere are skipped by the null check, and the
            // dictionary is cleared afterwards either way.
            foreach (var effect in shown.Values)
            {
                if (effect != null)
                    EffectTool.Destroy(effect);
            }
            shown.Clear();
            GameSystem.UnregisterObject(this);
        }

        [Handler] void OnHandle(ShowFlameBattlefieldMessage msg) { Show(FlamePrefabPath, background.transform); }
        [Handler] void OnHandle(HideFlameBattlefieldMessage msg) { Hide(FlamePrefabPath); }
        [Handler] void OnHandle(ShowFrozenBattlefieldMesage msg) { Show(FrozenPrefabPath, background.transform); }
        [Handler] void OnHandle(HideFrozenBattlefieldMesage msg) { Hide(FrozenPrefabPath); }
        /// <summary>
        /// Loki noise is parented to frontLayers rather than the background, unlike flame and
        /// frost.
        /// </summary>
        [Handler] void OnHandle(ShowLokiNoiseToCenterMesage msg) { Show(LokiNoisePrefabPath, frontLayers); }
        [Handler] void OnHandle(HideLokiNoiseToCenterMesage msg) { Hide(LokiNoisePrefabPath); }

        void Show(string prefabPath, Transform parent)
        {
            // A repeated show message is ignored while the effect lives. If the stored object has
            // been destroyed, the entry is overwritten with a new instance.
            if (shown.ContainsKey(prefabPath) && shown[prefabPath] != null)
                return;

            shown[prefabPath] = EffectTool.PlayLoop(prefabPath, parent);
        }

        void Hide(string prefabPath)
        {
            GameObject effect;
            // Hiding an effect that is not shown does nothing. The entry is removed even if its
            // object is already gone, so a stale key never lingers.
            if (shown.TryGetValue(prefabPath, out effect))
            {
                shown.Remove(prefabPath);
                if (effect != null)
                    EffectTool.Destroy(effect);
            }
        }
    }
}
