using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Keeps an object on the layer it was put on for a while, then returns it and its children to
    /// the model layer (MDVC.DisplayOrder.MODEL) and goes.
    /// </summary>
    public class DynamicCullingLayerController : MonoBehaviour
    {
        float remaining;

        public static DynamicCullingLayerController Create(GameObject target, float duration)
        {
            var controller = target.AddComponent<DynamicCullingLayerController>();
            controller.remaining = duration;
            return controller;
        }

        void Update()
        {
            remaining -= Time.deltaTime;
            if (remaining > 0f)
            {
                return;
            }

            gameObject.SetLayerToChildren(MDVC.DisplayOrder.MODEL);
            Destroy(this);
        }
    }
}
