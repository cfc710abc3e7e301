/*
 * Message with no fields; its type alone signals the quick exit button.
 */
namespace ZenviRen.Presentation
{
    public class ShowQuickExitButtonMessage : PresentationMessageBase
    {
    }
}
