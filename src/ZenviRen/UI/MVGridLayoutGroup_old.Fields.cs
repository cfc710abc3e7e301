using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class MVGridLayoutGroup_old
    {
        /// <summary>
        /// Children that reported their height, with that height.
        /// </summary>
        private List<KeyValuePair<GameObject, float>> childList;
    }
}
