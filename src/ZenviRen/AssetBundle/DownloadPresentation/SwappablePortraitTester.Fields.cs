using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class SwappablePortraitTester
    {
        /// <summary>
        /// The portrait whose images the editor button clears.
        /// </summary>
        [SerializeField] SwappablePortrait TestTarget;
    }
}
