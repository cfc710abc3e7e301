using UnityEngine;

namespace ZenviRen.DebugMenu
{
    partial class DebugPanelScrollView
    {
        /// <summary>
        /// The button a registered entry is made from, and the list the buttons go into.
        /// </summary>
        [SerializeField] GameObject debugButtonPrefap;
        [SerializeField] Transform scrollViewPortContent;
    }
}
