using UnityEngine;

namespace ZenviRen.UI
{
    public partial class RectSizeSync
    {
        /// <summary>
        /// The object whose size this rect follows.
        /// </summary>
        [SerializeField] GameObject target;
    }
}
