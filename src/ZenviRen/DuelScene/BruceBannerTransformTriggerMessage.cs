
/*
 * Trigger message that carries two name strings, OriginName and TargetName, beyond the base.
 */
namespace ZenviRen.DuelScene
{
    public class BruceBannerTransformTriggerMessage : TriggerPresentationMessageBase
    {
        public string OriginName;
        public string TargetName;
    }
}
