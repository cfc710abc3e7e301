using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class BattlefieldBackground
    {
        /// <summary>
        /// How a background moves: not at all, scaling back and forth, zooming in while fading.
        /// </summary>
        public enum PresentationType
        {
            Static,
            Yoyo,
            ZoomAndFade,
        }
    }
}
