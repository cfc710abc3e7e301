using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class BannerButton
    {
        /// <summary>
        /// Where a tap on the banner leads.
        /// </summary>
        public enum TargetScene
        {
            None,
            EventPortal,
            SpecialMission,
        }

        [SerializeField] TargetScene ClickScene;

        Button button;
    }
}
