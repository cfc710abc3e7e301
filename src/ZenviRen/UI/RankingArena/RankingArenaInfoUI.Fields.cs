using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.RankingArena
{
    public partial class RankingArenaInfoUI
    {
        /// <summary>
        /// The timer's background, hidden with it when the season has no end.
        /// </summary>
        [SceneObject("./BG_Timer")]
        GameObject bgTimer;
    }
}
