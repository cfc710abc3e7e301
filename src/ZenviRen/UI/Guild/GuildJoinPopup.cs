/*
 * Popup for applying to a guild. Show stores the guild, puts its name into the translated title
 * and clears the input field. Confirming plays the confirm sound, dispatches ApplyGuild with the
 * stored guild and an introduction text, and then closes. A background tap closes the popup with
 * the cancel sound and applies nothing.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildJoinPopup : BasePopup
    {
        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./InputField")]
        InputField inputField;
        [SceneObject("./Placeholder")]
        Text placeHolder;
        [SceneObject("./ConfirmButton")]
        Button confirmButton;

        /// <summary>
        /// This is replaced on every Show, so confirming always applies to the guild from the most
        /// recent Show.
        /// </summary>
        /// <summary>
        /// The title, naming the guild.
        /// </summary>
        [SerializeField]
        private ZenviRen.Localization.TextTranslator titleText;

        private GuildBasicData guildBasicData;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, confirmButton.gameObject);
                var msg = new GuildMessage.ApplyGuild();
                msg.GuildBasicData = guildBasicData;
                // If the input field is empty, the placeholder's text is sent instead, so an
                // application never goes out with an empty introduction.
                msg.IntroduceText = !inputField.text.IsNullOrEmpty() ? inputField.text : placeHolder.text;
                msg.Dispatch();

                Close();
            });

            gameObject.SetActive(false);
        }

        [Handler]
        private System.Collections.IEnumerator OnHandler(Show msg)
        {
            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(true);
            // Filling waits one frame after the transparent activation, as in the other guild
            // popups.
            yield return null;

            {
                guildBasicData = msg.GuildBasicData;
                // The format arguments are set before ApplyTranslate, so the translated title
                // includes the guild name.
                titleText.SetStringFormatArgs(msg.GuildBasicData.GuildName);
                titleText.ApplyTranslate();
                // Clears any text left from an earlier application, so it is not sent for this
                // guild.
                inputField.text = string.Empty;

                canvasGroup.alpha = 1.0f;
                Open();
            }
        }

        public class Show : MessageBase
        {
            public GuildBasicData GuildBasicData;
        }
    }
}
