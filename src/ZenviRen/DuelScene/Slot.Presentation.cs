using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class Slot
    {
        /// <summary>
        /// The image that draws the slot's back (null without one); effects change its material.
        /// </summary>
        public Image Renderer
        {
            get { return back != null ? back.GetComponent<Image>() : null; }
        }

        /// <summary>
        /// Where effects on the slot face the camera: its character's billboard, or the slot
        /// itself when it stands empty.
        /// </summary>
        public Transform BillboardTransform
        {
            get { return Character != null ? Character.BillboardTransform : transform; }
        }
    }
}
