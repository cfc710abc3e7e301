/*
 * Five levels numbered NotUsed = 0 through Release = 4.
 */
namespace ZenviRen.Data
{
    public enum MaxLevel
    {
        NotUsed,
        Dev,
        Test,
        Stage,
        Release,
    }
}
