using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.CardLevelUpScene
{
    public partial class ActionLevelUpModule
    {
        /// <summary>
        /// The level-up timeline; its events reach the OnGraphStartMessage handlers above.
        /// </summary>
        [SceneObject("ActionLevelUpRoot/CardLevelUp/Timeline")]
        PlayableDirectorHelper mainTimeline;

        /// <summary>
        /// The particle layer that shows the captured card background.
        /// </summary>
        [SceneObject("ActionLevelUpRoot/CardLevelUp/BackgroundAnimRoot/Background")]
        GameObject background;

        GameObject detailCard;
        GameObject upgradeTop;
        GameObject originalPowerText;
        GameObject originalLifeText;
    }
}
