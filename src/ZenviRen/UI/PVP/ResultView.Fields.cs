using UnityEngine;

namespace ZenviRen.UI.PVP
{
    public partial class ResultView
    {
        /// <summary>
        /// The result panel's prefab and the panel made from it.
        /// </summary>
        private GameObject resultViewPrefab;
        private GameObject resultView;
    }
}
