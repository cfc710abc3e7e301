using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The special missions by ID and their chapters. A mission's chapter, order and difficulty
    /// come from the chapter whose ID range holds it; the user's progress from the "special"
    /// (Normal) or "special_hard" (Hard) row of the user document.
    /// </summary>
    public class SpecialMissionDataManager
    {
        public readonly Dictionary<int, SpecialMissionData> MissionDataTable;
        private readonly List<SpecialMissionChapterData> chapterDataList;

        public SpecialMissionDataManager()
        {
            MissionDataTable = BundleResources.LoadEncodedJson<Dictionary<int, SpecialMissionData>>("Data/SpecialMissionData")
                               ?? new Dictionary<int, SpecialMissionData>();
            chapterDataList = BundleResources.LoadEncodedJson<List<SpecialMissionChapterData>>("Data/SpecialMissionChapterData")
                              ?? new List<SpecialMissionChapterData>();
            foreach (var pair in MissionDataTable)
            {
                pair.Value.ClearData.StageID = pair.Key;
            }
            foreach (var chapter in chapterDataList)
            {
                for (int id = chapter.MissionIDFrom; id <= chapter.MissionIDTo; id++)
                {
                    chapter.Missions.Add(GetMissionDataByID(id));
                }
            }
        }

        /// <summary>
        /// Null for an ID that is no special mission.
        /// </summary>
        public SpecialMissionData GetMissionDataByID(int missionID)
        {
            SpecialMissionData missionData;
            return MissionDataTable.TryGetValue(missionID, out missionData) ? missionData : null;
        }

        /// <summary>
        /// The chapters of a difficulty by chapter number.
        /// </summary>
        public Dictionary<int, SpecialMissionChapterData> GetChapterDataTable(StageDifficulty difficulty)
        {
            return chapterDataList.Where(x => x.Difficulty == difficulty).ToDictionary(x => x.ChapterNumber);
        }

        public int GetChapterNumberByID(int missionID)
        {
            return GetChapterData(missionID).ChapterNumber;
        }

        /// <summary>
        /// The mission's place in its chapter, from 1.
        /// </summary>
        public int GetStageOrderByID(int missionID)
        {
            return missionID - GetChapterData(missionID).MissionIDFrom + 1;
        }

        public StageDifficulty GetStageDifficultyByID(int missionID)
        {
            return GetChapterData(missionID).Difficulty;
        }

        public int GetFirstStageID(StageDifficulty difficulty)
        {
            return chapterDataList.Where(x => x.Difficulty == difficulty).Min(x => x.MissionIDFrom);
        }

        public int GetLastStageID(StageDifficulty difficulty)
        {
            return chapterDataList.Where(x => x.Difficulty == difficulty).Max(x => x.MissionIDTo);
        }

        /// <summary>
        /// Missions of the difficulty up to the last one finished are cleared, the next mission of
        /// that difficulty is to clear.
        /// </summary>
        public StageState GetStageClearStateFromUserDocument(int missionID)
        {
            var difficulty = GetStageDifficultyByID(missionID);
            int maxFinished = StageProgress.GetMaxFinished(difficulty == StageDifficulty.Hard ? "special_hard" : "special");
            var ids = chapterDataList.Where(x => x.Difficulty == difficulty)
                                     .SelectMany(x => Enumerable.Range(x.MissionIDFrom, x.MissionIDTo - x.MissionIDFrom + 1))
                                     .Where(x => x > maxFinished);
            return StageProgress.GetState(missionID, maxFinished, ids.Any() ? ids.Min() : 0);
        }

        /// <summary>
        /// Sets every mission's clear state from the user document.
        /// </summary>
        public void LoadProgress()
        {
            foreach (var missionData in MissionDataTable.Values)
            {
                missionData.ClearData.State = GetStageClearStateFromUserDocument(missionData.ID);
            }
        }

        private SpecialMissionChapterData GetChapterData(int missionID)
        {
            return chapterDataList.FirstOrDefault(x => x.Contains(missionID));
        }
    }
}
