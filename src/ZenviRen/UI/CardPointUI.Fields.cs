using UnityEngine;

namespace ZenviRen.UI
{
    public partial class CardPointUI
    {
        /// <summary>
        /// Shown when the gauge is full.
        /// </summary>
        [SerializeField] GameObject gaugeFullText;
    }
}
