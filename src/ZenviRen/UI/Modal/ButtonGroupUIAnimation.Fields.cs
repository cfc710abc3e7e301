using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.Modal
{
    public partial class ButtonGroupUIAnimation
    {
        /// <summary>
        /// The buttons the group moves in and out.
        /// </summary>
        [SerializeField] List<GameObject> targets = new List<GameObject>();
        /// <summary>
        /// The targets the last Show moved in, which Hide moves out.
        /// </summary>
        List<GameObject> showList;
        Dictionary<GameObject, Vector3> defaultPositionDict;
    }
}
