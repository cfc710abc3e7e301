/*
 * Empty trigger message whose data all comes from TriggerPresentationMessageBase.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class LeiKungTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
