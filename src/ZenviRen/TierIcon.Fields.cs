using UnityEngine;

namespace ZenviRen
{
    namespace UI
    {
        public partial class TierIcon
        {
            private partial class Icon
            {
                /// <summary>
                /// The icon's effect, shown with SetFx.
                /// </summary>
                [SerializeField]
                private GameObject fx;
            }
        }
    }
}
