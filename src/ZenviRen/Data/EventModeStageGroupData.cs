using System;
using System.Collections.Generic;

namespace ZenviRen.Data
{
    /// <summary>
    /// An event: the group of event stages with the same StageGroupId, open on the days of the
    /// week listed (UTC) between StartTime and EndTime (either may be left open). A daily group is
    /// shown among the daily stages, the others among the events.
    /// </summary>
    public class EventModeStageGroupData
    {
        public string Id;
        public string TitleKey;
        public string CommentKey;
        public string CoverImagePath;
        public bool IsDaily;
        public SortedSet<DayOfWeek> AvailableDayOfWeekSet = new SortedSet<DayOfWeek>();
        public DateTime? StartTime;
        public DateTime? EndTime;

        public bool IsAvailable(DateTime utcNow)
        {
            return (StartTime == null || StartTime.Value <= utcNow)
                && (EndTime == null || utcNow < EndTime.Value)
                && AvailableDayOfWeekSet.Contains(utcNow.DayOfWeek);
        }
    }
}
