using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvtaRel
{
    /// <summary>
    /// WorldmapDialogue is 0, so an unset CutsceneType reads as WorldmapDialogue.
    /// </summary>
    public enum CutsceneType
    {
        /// <summary>있음. 기본</summary>
        WorldmapDialogue,
        /// <summary>있음. 기본</summary>
        BattlefieldDialogue,
        /// <summary>있음. 기본</summary>
        Continue,
        /// <summary>없음</summary>
        GeneralDialogue,
    }
}
