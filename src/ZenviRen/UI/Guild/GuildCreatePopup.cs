/*
 * Drives the guild creation popup. Awake wires the buttons, the Show handler resets the options
 * and shows the cost, and the create button sends a CreateGuild request whose reply closes the
 * popup on success. The cost defaults to 5000 gold unless the server constant overrides it.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	public class GuildCreatePopup : BasePopup
	{
        [SceneObject("./")]
        private CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./ContentsGroup")]
        private GuildOptionUI guildOption;
        [SceneObject("./InputField")]
        private InputField inputField;
        [SceneObject("./CreateGuildButton")]
        private Button createGuildButton;
        [SceneObject("./CreateGuildButton/CostText")]
        private Text createGuildCostText;
        private int needGold = 5000;

        protected override void Awake()
        {
            base.Awake();

            ServerConstatntData serverConstatntData = ServerContantsRepository.Find("GuildCreationCost");
            // Without a GuildCreationCost entry the 5000 default stays.
            if (serverConstatntData != null)
            {
                needGold = serverConstatntData.Value.ToInt(5000);
            }

            // Tapping the background closes without sending anything.
            bgTrigger.AddListener(delegate
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            createGuildButton.onClick.AddListener(() =>
            {
                var req = new GuildMessage.CreateGuild();
                req.GuildName = guildOption.GetGuildName();
                req.CreateData = guildOption.GetData();
                req.Request(this, null);
                SoundModule.PlayUISound(UISound.Confirm, createGuildButton.gameObject);
            });

            // InputField.characterLimit caps typed input at 12 characters.
            inputField.characterLimit = 12;
            this.gameObject.SetActive(value: false);
        }
        #region 핸들러

        [Melvezo.Handler]
        IEnumerator OnShowCreateGuild(Show msg)
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);

            // Waits one frame after activation, with the group fully transparent, before filling
            // in and revealing the content.
            yield return null;

            guildOption.ResetOption();
            // Red marks a shortfall: with Gold 3000 and a cost of 5000 the text turns red, while
            // 5000 or more shows white.
            createGuildCostText.color = (msg.Gold < needGold) ? Color.red : Color.white;
            createGuildCostText.CheckDefaultFont().text = needGold.ToString();

            canvasGroup.alpha = 1f;
            Open();
        }

        [Melvezo.ReplyHandler]
        void OnHandler(GuildMessage.CreateGuild msg)
        {
            // On failure the popup stays open.
            if (msg.IsSuccess)
            {
                this.Close();
            }
        }
        #endregion
        #region Message

        public class Show : MessageBase
        {
            public int Gold;
        }
        #endregion
    }
}
