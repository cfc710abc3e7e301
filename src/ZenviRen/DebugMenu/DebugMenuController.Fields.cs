using UnityEngine;

namespace ZenviRen.DebugMenu {
    public partial class DebugMenuController {
        /// <summary>
        /// The DuelDebug prefab and its copy under the UI layers.
        /// </summary>
        GameObject duelDebugPrefab;
        GameObject duelDebug;

        /// <summary>
        /// The menu, its button list, and the panels that take its place when a button opens one.
        /// </summary>
        GameObject debugMenu;
        GameObject debugPanel;
        GameObject scrollView;
        GameObject characterSearch;
        GameObject changeAIMode;
        GameObject changeIngameState;
        GameObject changeFieldState;
        GameObject changeIngamePlayerState;
    }
}
