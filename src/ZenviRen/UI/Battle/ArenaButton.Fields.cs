using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.Battle
{
    partial class ArenaButton
    {
        /// <summary>
        /// The season's start date (before it begins) and its progress (while it runs).
        /// </summary>
        [SceneObject("./SeasonInfo_Preparing")]
        Transform startTime;
        [SceneObject("./SeasonInfo_Progress")]
        Transform endTime;
    }
}
