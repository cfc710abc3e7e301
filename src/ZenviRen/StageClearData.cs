/*
 * Holds one stage's clear count and state, and derives the state from the highest cleared stage
 * ID.
 */
namespace ZenviRen
{
    public class StageClearData
    {
        public StageClearData(int clearCount = 0)
        {
            ClearCount = clearCount;
            State = StageState.NotCleared;
        }

        public int StageID { get; set; }

        public int ClearCount { get; set; }

        public StageState State { get; set; }
        
        /// <summary>
        /// With maxStageID 5, stage 5 is Cleared, stage 6 is ToClear and stage 7 is NotCleared.
        /// </summary>
        public void SetClearState(int maxStageID)
        {
            if (StageID <= maxStageID)
            {
                State = StageState.Cleared;
            }
            else if (StageID == maxStageID + 1)
            {
                State = StageState.ToClear;
            }
            else
            {
                State = StageState.NotCleared;
            }
        }

        public bool IsCleared()
        {
            return State == StageState.Cleared;
        }
    }
}
