/*
 * Fields of the objective controller's UI, each named by its path in the scene: the top-left info
 * group of the mission objective board, with the special-ops sub-objectives and the turn info,
 * plus the separate danger detection board.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen
{
    public partial class ObjectiveController
    {
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/SpecialOps/SubObjectives")]
        GameObject specialOps;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/TurnInfo")]
        GameObject turnInfo;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/TurnInfo/TextTurn")]
        TextTranslator turnText;

        /// <summary>
        /// Per-side turn markers, which sit beside the turn text under TurnInfo.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/TurnInfo/MyTurn")]
        GameObject myTurn;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/TurnInfo/OpponentTurn")]
        GameObject opponentTurn;

        [SceneObject("Front Layers/Front UI Layer/DangerDetectionBoard")]
        GameObject dangerDetectionBoard;
    }
}
