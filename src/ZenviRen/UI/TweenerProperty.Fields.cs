using UnityEngine;

namespace ZenviRen.UI
{
    internal partial class TweenerProperty
    {
        /// <summary>
        /// The object the tween animates.
        /// </summary>
        [SerializeField]
        private GameObject target;
    }
}
