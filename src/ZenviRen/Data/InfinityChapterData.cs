namespace ZenviRen.Data
{
    /// <summary>
    /// A chapter of infinity mode: its floors are the stage IDs StageIDFrom to StageIDTo.
    /// </summary>
    public class InfinityChapterData
    {
        public int StageIDFrom;
        public int StageIDTo;

        public bool Contains(int stageID)
        {
            return StageIDFrom <= stageID && stageID <= StageIDTo;
        }
    }
}
