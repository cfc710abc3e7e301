using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI.Rank
{
    public partial class RankPVPUI
    {
        /// <summary>
        /// "Tier {0}", the tier's place counted from 1.
        /// </summary>
        [SceneObject("./Text_StageTitle")]
        private TextTranslator tierTitleText;
    }
}
