namespace Melvezo
{
    /// <summary>
    /// Handler priority steps run from Initial 0 to Last 10000, spaced by 1000, so integer values
    /// can fall between the named steps.
    /// </summary>
    public enum HandlerPriority
    {
        Initial = 0,
        VeryEarly = 1000,
        Early = 2000,
        Default = 3000,
        Late = 4000,
        VeryLate = 5000,
        Last = 10000,
    }
}
