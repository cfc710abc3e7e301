/*
 * Names the two kinds of attendance reward as an enum.
 */
namespace ZenviRen.Protocol
{
    /// <summary>
    /// 出席報酬の種類.
    /// </summary>
    public enum AttendanceRewardType
    {
        /// <summary>
        /// With no explicit values, Weekly is 0 and Monthly is 1.
        /// </summary>
        Weekly,
        Monthly,
    }
}
