using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;

namespace ZenviRen.Repositories
{
    public partial class PVPTierDataRepository
    {
        /// <summary>
        /// The highest tier, whose players play the ranking arena; null for an empty table.
        /// </summary>
        public Data.PVPTierData Last()
        {
            return GetAllValues().LastOrDefault();
        }

        /// <summary>
        /// The record is at the highest tier; no record is not.
        /// </summary>
        public bool IsLastTier(SeasonRecordRow record)
        {
            var last = Last();
            return record != null && last != null && record.tier == last.Name;
        }

        /// <summary>
        /// The tier names from the lowest.
        /// </summary>
        public List<string> GetAllKeys()
        {
            return GetAllValues().Select(x => x.Name).ToList();
        }
    }
}
