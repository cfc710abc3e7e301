/*
 * Declares an empty trigger message subclass with no extra members.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class WhiteTigerAttackTwiceTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
