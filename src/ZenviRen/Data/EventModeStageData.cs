using EvtaRel.Duel.AI;

namespace ZenviRen.Data
{
    /// <summary>
    /// A stage of an event stage group. MaxClearCount is how many times it may be played; once
    /// they are used up, more plays are bought with EntranceTicket when the stage names one.
    /// </summary>
    public class EventModeStageData : StageDataBase
    {
        public string StageGroupId;
        public int MaxClearCount;
        public string EntranceTicket;
        public AIMode AIMode;

        public bool IsAvailable(int clearCount)
        {
            return clearCount < MaxClearCount;
        }

        public bool IsPurchasable()
        {
            return !string.IsNullOrEmpty(EntranceTicket);
        }
    }
}
