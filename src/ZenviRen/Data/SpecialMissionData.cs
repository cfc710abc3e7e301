namespace ZenviRen.Data
{
    /// <summary>
    /// A special mission stage. Its chapter, order and difficulty come from the chapter table.
    /// </summary>
    public class SpecialMissionData : StageDataBase
    {
        /// <summary>
        /// How many missions of the stage the goals count.
        /// </summary>
        public int ObjectiveCount;
    }
}
