/*
 * Shows a popup where the player types a name and sends a friend request. Initialize clears the
 * field, turns sending off and opens the popup; after that, the value-changed listener enables the
 * send button only while text is present. Sending dispatches the request with the typed name and
 * closes the popup.
 */
using ZenviRen.Sound;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Friend
{
    public class FriendRequestPopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./InputField")] private InputField inputField;
        [SceneObject("./SendButton")] private Button sendButton;
        [SceneObject("./CloseButton")] private Button closeButton;
        protected override void Awake()
        {
            base.Awake();

            // A tap on the background closes the popup the same way the close button does, with
            // the cancel sound.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, null);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, null);
            });

            sendButton.onClick.AddListener(OnClickedSendButton);

            inputField.onValueChanged.AddListener(text =>
            {
                // Any non-empty text enables sending, so the button cannot send an empty name.
                sendButton.interactable = !text.IsNullOrEmpty();
            });
        }

        public void Initialize()
        {
            inputField.text = string.Empty;

            // Disabled directly rather than left to the value-changed listener, so the popup
            // always opens with sending off until text is typed.
            sendButton.interactable = false;

            Open();

        }

        private void OnClickedSendButton()
        {
            var request = new FriendUIModule.SendFriendRequest();
            request.FriendName = inputField.text;
            // The field's text goes out exactly as typed; the popup closes right after dispatching
            // and does not wait for a reply.
            request.Dispatch(null);

            SoundModule.PlayUISound(UISound.Click, sendButton.gameObject);

            Close();
        }

    }
}
