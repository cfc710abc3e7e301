/*
 * Message carrying the name of the background image to switch to.
 */
namespace ZenviRen.Presentation
{
    public class ChangeBackGroundImgMessage : PresentationMessageBase
    {
        public string BgName;
    }
}
