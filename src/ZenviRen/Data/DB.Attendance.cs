/*
 * Exposes the attendance reward repository; only DB itself can assign it.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        public static AttendanceRewardDataRepository AttendanceRewardDataRepository { get; private set; }
    }
}
