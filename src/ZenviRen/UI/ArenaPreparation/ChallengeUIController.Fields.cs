using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ChallengeUIController
    {
        /// <summary>
        /// Blocks input until the screen has its first tab or deck.
        /// </summary>
        [SceneObject("./InputBlock")]
        GameObject inputBlock;

        /// <summary>
        /// Shown for a player without a rank this season.
        /// </summary>
        [SceneObject("./MyInfo/NoRecord")]
        GameObject noRecode;

        /// <summary>
        /// "Today's wins: {0}".
        /// </summary>
        [SceneObject("./Text_TodaysRecord")]
        TextTranslator todaysRecordText;

        /// <summary>
        /// The tabs' lists: the top ten rankers and the tiers' rating ranges.
        /// </summary>
        [SceneObject("./Top10_ScrollView")]
        GameObject top10Scroll;
        [SceneObject("./RatingRange_ScrollView")]
        GameObject ratingScroll;
    }
}
