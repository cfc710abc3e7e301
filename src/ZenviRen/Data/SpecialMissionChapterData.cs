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

        public bool Contains(int missionID)
        {
            return MissionIDFrom <= missionID && missionID <= MissionIDTo;
        }
    }
}
