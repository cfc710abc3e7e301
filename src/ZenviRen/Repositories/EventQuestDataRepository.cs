/*
 * Loads the quest groups and the quests as two separate tables when constructed, each becoming
 * empty when missing. A quest is tied to its group only through its Group value, which
 * GetQuestDatas matches.
 */
using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The event quest groups by name and their quests by name.
    /// </summary>
    public class EventQuestDataRepository
    {
        /// <summary>
        /// The fields are readonly, but the dictionaries they hold are not, so callers can still
        /// change the loaded rows.
        /// </summary>
        public readonly Dictionary<string, EventQuestGroupData> EventQuestGroupDatas;
        public readonly Dictionary<string, EventQuestData> EventQuestDatas;

        public EventQuestDataRepository()
        {
            EventQuestGroupDatas = BundleResources.LoadEncodedJson<Dictionary<string, EventQuestGroupData>>("Data/EventQuestGroupData")
                                   ?? new Dictionary<string, EventQuestGroupData>();
            EventQuestDatas = BundleResources.LoadEncodedJson<Dictionary<string, EventQuestData>>("Data/EventQuestData")
                              ?? new Dictionary<string, EventQuestData>();
        }

        /// <summary>
        /// The group's quests in ID order.
        /// </summary>
        public List<EventQuestData> GetQuestDatas(string group)
        {
            // Scans every quest on each call, and a group with no quests gives an empty list.
            return EventQuestDatas.Values.Where(x => x.Group == group).OrderBy(x => x.ID).ToList();
        }
    }
}
