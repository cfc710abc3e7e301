/*
 * Message with no fields, whose type alone asks for every info window to be hidden.
 */
namespace ZenviRen.Presentation
{
    public class HideAllInfoWindow : PresentationMessageBase
    {
    }
}
