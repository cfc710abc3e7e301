using System.Collections.Generic;
using EvtaRel;
using Melvezo;
using ZenviRen.Data;

namespace ZenviRen
{
    /// <summary>
    /// The messages of the trial (operation) screen.
    /// </summary>
    public static class OperationMessage
    {
        /// <summary>
        /// The stages by ID with the opponents and period of the trial: the screen lays out its
        /// icons from them.
        /// </summary>
        public class InitStageCall : MessageBase
        {
            public Dictionary<int, OperationData> Data;
            public EpochDate<EpochDateBorder.BorderTrial> ResetDate;
            public bool IsResettable;
        }

        /// <summary>
        /// The trial's period is over: a new one is asked of the server.
        /// </summary>
        public class ResetStageCall : MessageBase
        {
        }

        /// <summary>
        /// The test button: the server resets the trial at once.
        /// </summary>
        public class ResetStageButtonCall : MessageBase
        {
        }

        /// <summary>
        /// Opens the start popup of the stage.
        /// </summary>
        public class ShowOperationAddIcon : MessageBase
        {
            public int StageID;
        }

        /// <summary>
        /// The confirm button of a stage's start popup: the stage's duel starts.
        /// </summary>
        public class StartDuelCall : MessageBase
        {
            public int ID;
        }
    }
}
