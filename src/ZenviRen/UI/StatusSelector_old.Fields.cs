using UnityEngine;

namespace ZenviRen.UI
{
    public partial class StatusSelector_old
    {
        public partial class Property
        {
            /// <summary>
            /// The object this entry drives.
            /// </summary>
            [SerializeField]
            private GameObject target;
        }

        public partial class TweenerProperty
        {
            /// <summary>
            /// The object this tween moves; the entry does nothing without one.
            /// </summary>
            [SerializeField]
            private GameObject target;
        }
    }
}
