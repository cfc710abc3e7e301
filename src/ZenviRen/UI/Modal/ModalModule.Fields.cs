using UnityEngine;

namespace ZenviRen.UI.Modal
{
    public partial class ModalModule
    {
        /// <summary>
        /// The two layers under root that hold the popups; topmostLayer draws above commonLayer.
        /// </summary>
        private GameObject commonLayer;
        private GameObject topmostLayer;

        public partial class DestroyModalInstanceMessage
        {
            /// <summary>
            /// The popup's object, destroyed only when it sits directly in one of the layers.
            /// </summary>
            public GameObject Target;
        }

        public partial class OpenDeckSelectDropdownPopup
        {
            /// <summary>
            /// The local rect of the button the dropdown opens from.
            /// </summary>
            public Rect Rect;
        }
    }
}
