namespace ZenviRen
{
    /// <summary>
    /// The rewards of a progress (cards collected, stages cleared): one every period steps, when
    /// there is a period, and the last at max.
    /// </summary>
    public class ProgressRewardData
    {
        public int max;
        public int? period;
    }
}
