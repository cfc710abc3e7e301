using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ChallengePenaltyPopup
    {
        /// <summary>
        /// Today's wins, and when the penalty resets.
        /// </summary>
        [SceneObject("./Text_TodayWin")]
        TextTranslator winText;
        [SceneObject("./Text_ResetTime")]
        TextTranslator resetTimeText;
    }
}
