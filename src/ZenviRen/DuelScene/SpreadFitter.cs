using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Turns a spread effect to face away from its target (a camera), as billboards do, every
    /// frame.
    /// </summary>
    public class SpreadFitter : MonoBehaviour
    {
        GameObject target;

        /// <summary>
        /// Fits the effect to the new target at once, and to it from then on.
        /// </summary>
        public void ForceRefreshByChangeTarget(GameObject newTarget)
        {
            target = newTarget;
            Refresh();
        }

        void LateUpdate()
        {
            Refresh();
        }

        void Refresh()
        {
            if (target == null)
            {
                return;
            }

            var targetTransform = target.transform;
            transform.LookAt(transform.position + targetTransform.forward, targetTransform.up);
        }
    }
}
