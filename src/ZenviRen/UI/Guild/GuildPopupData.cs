
/*
 * Guild enums with explicit values; Grade starts at 1, so a zero Grade matches no named member.
 */
namespace ZenviRen.UI.Guild {
    public enum OpenType {
        Public = 0,
        Private = 1,
        InviteOnly = 2,
    }

    public enum LimitType {
        None = 0,
        Level = 1,
    }
    public enum Grade {
        Member = 1,
        Elder = 2,
        CoLeader = 3,
        Leader = 4,
    }
}
