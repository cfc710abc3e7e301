/*
 * Raises the sorting order of every Canvas and particle Renderer under this object by
 * AdditiveSortingOrder, once on Awake.
 */
namespace ZenviRen.PVPEntranceScene
{
    using Sirenix.OdinInspector;
    using UnityEngine;

    public partial class LayerSortingHelper : MonoBehaviour
    {
        private void Awake()
        {
            Apply();
        }

        public void Apply()
        {
            var canvasArr = GetComponentsInChildren<Canvas>();
            // Particles are collected including inactive children, while the canvas lookup above
            // uses the default and finds only active ones.
            var particleArr = GetComponentsInChildren<ParticleSystem>(true);

            foreach (var canvas in canvasArr)
            {
                // The offset is added to the current value, so each call stacks: with an offset of
                // 100, a canvas at 5 becomes 105, then 205 on a second Apply.
                canvas.sortingOrder = canvas.sortingOrder + AdditiveSortingOrder;
            }

            foreach (var particle in particleArr)
            {
                particle.GetComponent<Renderer>().sortingOrder = particle.GetComponent<Renderer>().sortingOrder + AdditiveSortingOrder;
            }
        }
    }
}
