/*
 * A request naming the popup to close and whether the back button caused it.
 */
namespace ZenviRen.UI
{
    public class ClosePopupRequest : Melvezo.RequestBase
    {
        public IPopup Popup;
        public bool ByBackButton;
    }   
}
