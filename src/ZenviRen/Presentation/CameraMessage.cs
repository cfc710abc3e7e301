/*
 * Two camera messages: attach to a target card id, or detach.
 */
namespace ZenviRen.Presentation
{
    public class AttachCameraMessage : PresentationMessageBase
    {
        public int TargetCardId;
    }

    public class DetachCameraMessage : PresentationMessageBase
    {
    }
}
