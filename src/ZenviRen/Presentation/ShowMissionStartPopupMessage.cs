/*
 * Message with no fields; its type alone signals the mission start popup.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
    public class ShowMissionStartPopupMessage : PresentationMessageBase
    {
    }
}
