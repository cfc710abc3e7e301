/*
 * Shows an editable guild notice and sends the edited text back as a change request. A Show
 * message fills the input field and opens the popup; confirming dispatches ChangeGuildNotice with
 * the field's current text and closes, while a background tap closes without sending. Each exit
 * plays its own sound.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI.Guild;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    public class GuildNoticePopup : BasePopup
    {
        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });

            confirmButton.onClick.AddListener(OnConfirm);

            // Starts hidden; the Show handler's Open call is what brings the popup up.
            gameObject.SetActive(false);
        }

        [Handler]
        void OnHandler(Show msg)
        {
            inputField.text = msg.Notice;
            Open();
        }

        void OnBackgroundClickHandler()
        {
            Close();
            SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
        }

        void OnConfirm()
        {
            var req = new GuildMessage.ChangeGuildNotice() { Notice = inputField.text };
            req.Dispatch();

            Close();
            SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);
        }        

        public class Show : MessageBase
        {
            public string Notice;
        }

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./InputField")]
        InputField inputField;

        [SceneObject("./ConfirmButton")]
        Button confirmButton;

    }
}
