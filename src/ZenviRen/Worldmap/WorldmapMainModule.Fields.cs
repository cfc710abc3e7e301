using Melvezo;
using UnityEngine;

namespace ZenviRen.Worldmap
{
    partial class WorldmapMainModule
    {
        /// <summary>
        /// The page of stages shown; a new one is made from stageMapPrefab for each page.
        /// </summary>
        StageMap stageMapPrefab;
        StageMap currentStageMap;

        /// <summary>
        /// The parent of the stage maps; it slides aside while the camera moves between regions.
        /// </summary>
        [SceneObject("WorldmapCanvas/ProgressMap")]
        GameObject progressMap;

        /// <summary>
        /// The two render images of a page change.
        /// </summary>
        [SceneObject("WorldmapCanvas/Transition")]
        GameObject transition;

        /// <summary>
        /// Covers the screen while a page change or a stage start is under way.
        /// </summary>
        [SceneObject("WorldmapCanvas/InputBlock")]
        GameObject inputBlock;

        /// <summary>
        /// Where the regions passed on the way to another page are shown.
        /// </summary>
        [SceneObject("MapContents")]
        GameObject mapContentsParent;

        GameObject currentRegion;
    }
}
