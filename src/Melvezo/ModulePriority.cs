/*
 * Module priority steps with the same numeric values as HandlerPriority, from Initial 0 to Last
 * 10000.
 */
namespace Melvezo
{
    public enum ModulePriority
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
