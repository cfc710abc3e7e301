/*
 * Holds the score label of one row in the ranking arena's list.
 */
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI.RankingArena
{
    public partial class RankingArenaRankScrollItem
    {
        [SceneObject("./Text_Score")]
        TextTranslator scoreText;
    }
}
