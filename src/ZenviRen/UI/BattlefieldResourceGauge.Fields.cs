using System.Collections.Generic;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    partial class BattlefieldResourceGauge
    {
        /// <summary>
        /// The look of one pip.
        /// </summary>
        private enum IconState
        {
            Empty,
            Full,
            Unlocked,
            Locked,
        }

        private partial class ResourceIcon
        {
            private Image image;
            private BattlefieldBoard board;
            private IconState state;
        }

        private Text resourceText;
        private HorizontalLayoutGroup iconGroup;
        private List<ResourceIcon> icons = new List<ResourceIcon>();

        private int current;
        private int max;
        /// <summary>
        /// The count shown while the pips animate towards current.
        /// </summary>
        private int currentOutput;
    }
}
