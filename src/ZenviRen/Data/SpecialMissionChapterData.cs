using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// A chapter of special missions of one difficulty: the mission IDs MissionIDFrom to
    /// MissionIDTo. Index is the chapter's place in the chapter list of its difficulty.
    /// </summary>
    public class SpecialMissionChapterData
    {
        public int ChapterNumber;
        public int Index;
        public StageDifficulty Difficulty;
        public string NameKey;
        public int MissionIDFrom;
        public int MissionIDTo;

        /// <summary>
        /// The missions MissionIDFrom to MissionIDTo in order, null for an ID with no row; filled
        /// by SpecialMissionDataManager.
        /// </summary>
        [JsonIgnore]
        public List<SpecialMissionData> Missions = new List<SpecialMissionData>();

        public bool Contains(int missionID)
        {
            return MissionIDFrom <= missionID && missionID <= MissionIDTo;
        }
    }
}
