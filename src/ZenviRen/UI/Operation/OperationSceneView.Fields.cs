using UnityEngine;

namespace ZenviRen.UI.Operation
{
    partial class OperationSceneView
    {
        /// <summary>
        /// The stage icons, one per stage in order.
        /// </summary>
        [SerializeField] private GameObject operationGroup;
    }
}
