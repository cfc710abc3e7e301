using Melvezo;
using UnityEngine;

namespace ZenviRen.Worldmap
{
    public partial class StageInfoScrollItem
    {
        /// <summary>
        /// The title and description panel, shown for the stage to clear.
        /// </summary>
        [SceneObject("./Info")] private GameObject info;
    }
}
