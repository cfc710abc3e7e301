using System;
using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI;

namespace ZenviRen.Data
{
    /// <summary>
    /// One sheet of attendance rewards: a reward per day of attendance, from the first day on,
    /// and the reward for completing the sheet. It is given from StartDate to EndDate; Repeat
    /// starts it over once completed.
    /// </summary>
    public class AttendanceRewardGroupData
    {
        public string Name;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool Repeat;
        public string TitleKey;
        public string DescKey;
        public string ImagePath;
        public PointF ImageOffset;
        public List<ProductData> DailyRewards;
        public ProductData CompleteReward;
    }
}
