using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.RankingArena
{
    public partial class RankingArenaUI
    {
        /// <summary>
        /// The user's rank, tier and score; or, without a record this season, the notice that
        /// there is none.
        /// </summary>
        [SceneObject("./RecordGroup")]
        private GameObject recordGroup;
        [SceneObject("./NoRecord")]
        private GameObject noRecord;
    }
}
