using UnityEngine;

namespace ZenviRen.UI.StateSelector
{
    internal partial class TweenProperty
    {
        /// <summary>
        /// The object the tween animates.
        /// </summary>
        public GameObject GameObject;
    }
}
