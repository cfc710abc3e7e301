using UnityEngine;

namespace ZenviRen.UI
{
    public partial class BattlefieldBoard
    {
        /// <summary>
        /// The board's front layer canvas, that effects drawn over the board go under.
        /// </summary>
        public Transform FrontLayer
        {
            get { return frontLayerCanvas.transform; }
        }
    }
}
