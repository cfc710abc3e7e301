using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.Protocol;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The attendance reward sheets of each kind, by sheet name.
    /// </summary>
    public class AttendanceRewardDataRepository
    {
        public Dictionary<AttendanceRewardType, Dictionary<string, AttendanceRewardGroupData>> Rewards { get; private set; }

        public AttendanceRewardDataRepository()
        {
            Rewards = BundleResources.LoadEncodedJson<Dictionary<AttendanceRewardType, Dictionary<string, AttendanceRewardGroupData>>>("Data/AttendanceRewardData")
                ?? new Dictionary<AttendanceRewardType, Dictionary<string, AttendanceRewardGroupData>>();
        }

        /// <summary>
        /// The sheet of that kind and name; null when there is none.
        /// </summary>
        public AttendanceRewardGroupData FindRewards(AttendanceRewardType type, string name)
        {
            Dictionary<string, AttendanceRewardGroupData> sheets;
            AttendanceRewardGroupData sheet = null;
            if (name != null && Rewards.TryGetValue(type, out sheets))
                sheets.TryGetValue(name, out sheet);
            return sheet;
        }
    }
}
