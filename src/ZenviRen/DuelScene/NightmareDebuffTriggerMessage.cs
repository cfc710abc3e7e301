/*
 * Trigger message that declares no members of its own.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class NightmareDebuffTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
