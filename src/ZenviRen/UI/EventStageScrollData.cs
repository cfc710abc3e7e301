/*
 * Holds one event stage row: its stage data, card name, clear count and daily flag.
 */
using ZenviRen.Data;

namespace ZenviRen.UI
{
    public class EventStageScrollData : IScrollItemData
    {
        public EventModeStageData StageData;
        public string CardName;
        public int ClearCount;
        public bool IsDailyStage;
    }
}
