/*
 * Holds one PlayableDirectorHelper, the only state this part of LeaderMove keeps.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class LeaderMove
    {
        PlayableDirectorHelper helper;
    }
}
