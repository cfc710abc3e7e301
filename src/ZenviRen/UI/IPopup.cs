/*
 * Popup contract: GameObject, back-button flag, settable system flag, close-request handler, Close
 * and QuickClose.
 */
namespace ZenviRen.UI {
    public interface IPopup {
        UnityEngine.GameObject GameObject { get; }
        bool UseBackButton { get; }
        bool IsSytemPopup { get; set; }
        void OnHandler(ClosePopupRequest msg);
        void Close();
        void QuickClose();
    }
}
