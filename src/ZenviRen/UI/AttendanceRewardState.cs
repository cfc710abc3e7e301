/*
 * Three reward states; Received is 0 and so the default.
 */
namespace ZenviRen.UI {
    public enum AttendanceRewardState {
        Received,
        Current,
        Locked,
    }
}
