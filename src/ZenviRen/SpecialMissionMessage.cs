using Melvezo;
using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.SpecialMissionMessage
{
    /// <summary>
    /// The start button of a mission's start popup: the mission's duel starts.
    /// </summary>
    public class RequestSpecialMissionStart : MessageBase
    {
        public int StageID;
    }

    /// <summary>
    /// Opens the start popup of the mission.
    /// </summary>
    public class ShowSpecialMissionPopUp : MessageBase
    {
        public int StageID;
    }

    /// <summary>
    /// Turns the screen to the mission's chapter and difficulty; with IsOpenPopup its start popup
    /// opens after it, with the unlock presentation first for a newly reached mission.
    /// </summary>
    public class ShowSpecialMissionAddIcon : MessageBase
    {
        public int StageID;
        public bool IsOpenPopup;
    }

    public class ChangeDifficulty : MessageBase
    {
        public StageDifficulty Difficulty;
    }

    /// <summary>
    /// Turns the screen to the chapter of the mission number.
    /// </summary>
    public class ChangePage : MessageBase
    {
        public int StageNumber;
        public bool IsImmediate;
    }

    /// <summary>
    /// The shown stage entry of the mission number, when its chapter is on screen.
    /// </summary>
    public class FindStageObjectQuery : QueryBase
    {
        public int StageNumber;
        public GameObject FoundGameObject;
    }
}
