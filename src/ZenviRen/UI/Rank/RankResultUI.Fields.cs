using UnityEngine;

namespace ZenviRen.UI.Rank
{
    internal partial class RankResultUI
    {
        /// <summary>
        /// The overlay shown over the arenas' backgrounds.
        /// </summary>
        [SerializeField] private GameObject gradation;
    }
}
