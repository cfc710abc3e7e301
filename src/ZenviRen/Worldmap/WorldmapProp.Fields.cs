using UnityEngine;

namespace ZenviRen.Worldmap
{
    public partial class WorldmapProp
    {
        /// <summary>
        /// The close-up shown for the stage, if it has one.
        /// </summary>
        public GameObject Detail;
    }
}
