using UnityEngine;

namespace ZenviRen.Timeline
{
    public partial class GeneratedAnimationBehaviour
    {
        /// <summary>
        /// The object the clip animates: the owner handed over by Initialize.
        /// </summary>
        protected GameObject Target;
    }
}
