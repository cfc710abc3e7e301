/*
 * Gives CameraMove one PlayableDirectorHelper field, shared by its other parts.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class CameraMove
    {
        PlayableDirectorHelper helper;
    }
}
