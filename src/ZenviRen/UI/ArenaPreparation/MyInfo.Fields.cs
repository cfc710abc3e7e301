/*
 * The player's arena record, each line a translated text found by its path under this object.
 */
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class MyInfo
    {
        [SceneObject("./Text_Score")] private TextTranslator scoreText;
        [SceneObject("./Text_RankRate")] private TextTranslator rankRateText;
        [SceneObject("./Text_Win")] private TextTranslator winText;
        [SceneObject("./Text_Lose")] private TextTranslator loseText;
    }
}
