/*
 * Chooses the parent transform for an effect from the first set flag, checked in the order front
 * layer, back layer, root. With no flag set it returns the given fallback, which is null by
 * default.
 */
using Melvezo;
using UnityEngine;

namespace IxmeZa
{
    internal partial class FXHelper : MonoBehaviour
    {
        public Transform GetParent(Transform defaultFallback = null)
        {
            if (AttachToFrontLayer)
            {
                return GameObjectEx.Find<Transform>("Front Layers");
            }
            if (AttachToBackLayer)
            {
                return GameObjectEx.Find<Transform>("Back Layers");
            }
            if (AttachToRoot)
            {
                return GameObjectEx.Find<Transform>("Root");
            }
            return defaultFallback;
        }
    }
}
