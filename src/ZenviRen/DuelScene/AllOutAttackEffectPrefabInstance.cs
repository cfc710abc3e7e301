using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A particle effect of the all-out attack, spawned hidden under its parent so that it can be
    /// placed first; Show plays it, and once it has played through it goes back to the pool.
    /// </summary>
    public class AllOutAttackEffectPrefabInstance
    {
        private readonly GameObject gameObject;
        private EffectController effectController;

        public AllOutAttackEffectPrefabInstance(string prefabPath, Transform parent)
        {
            gameObject = EffectPrefabPool.Spawn(prefabPath, parent);
            gameObject.SetActive(false);
        }

        public Transform Transform => gameObject.transform;

        /// <summary>
        /// The sorting order of every renderer of the effect.
        /// </summary>
        public int SortingOrder
        {
            set
            {
                foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
                {
                    renderer.sortingOrder = value;
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            effectController = gameObject.GetOrAddComponent<EffectController>();
            effectController.SelfDestroyAfterComplete = true;
            // Held by the presentation, so its time jumps and speed reach the effect.
            Holder.Add(effectController);
        }

        /// <summary>
        /// Stops the effect where it is, particles and the time to its end alike.
        /// </summary>
        public void Pause()
        {
            effectController.SetTimeScale(0f);
        }

        public void Resume()
        {
            effectController.SetTimeScale(1f);
        }
    }
}
