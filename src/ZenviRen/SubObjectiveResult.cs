/*
 * NotDetermined is 0, the value of an unset result.
 */
namespace ZenviRen
{
    /// <summary>
    /// サブ目標の結果
    /// </summary>
    public enum SubObjectiveResult
    {
        NotDetermined,
        Success,
        Failure,
    }
}
