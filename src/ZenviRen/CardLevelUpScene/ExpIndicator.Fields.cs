/*
 * Holds the parts of the user panel: the name and level texts, and a text and progress bar each
 * for experience and activity points.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

namespace ZenviRen.CardLevelUpScene
{
    public partial class ExpIndicator
    {
        private Text userNameText;
        private Text userLevelText;

        private GameObject expGroup;
        private Text userExpPercentageText;
        private MVProgressBar userExpProgressBar;

        private GameObject activityPointGroup;
        private Text userActivityPointText;
        private MVProgressBar userActivityPointProgressBar;
        private GameObject receiveGroup;

        /// <summary>
        /// The glow played over the bar that grew last.
        /// </summary>
        private GameObject flashGo;

        /// <summary>
        /// The level that is shown and the highest level.
        /// </summary>
        private int currentLevel;
        private int maxLevel;
    }
}
