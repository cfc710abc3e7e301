/*
 * A query asking whether the camera must move to a lane, plus the message that names the target
 * lane.
 */
namespace ZenviRen.Presentation
{
    public class NeedToMoveCameraQuery : PresentationQueryBase
    {
        public int TargetLaneNo;
        public bool NeedToMove;
    }

    public class MoveCameraMessage : PresentationMessageBase
    {
        public int TargetLaneNo;
    }
}
