/*
 * Wraps a GuildOptionUI in a popup for editing an existing guild's options. A Show message
 * carrying GuildDetailData fills the embedded option UI with the guild's option data and name. The
 * edit button reads the UI back into a ChangeGuildOptionData request, dispatches it and closes,
 * while a background tap closes without sending.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI.Guild;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{        
    public class GuildOptionPopup : BasePopup
    {        
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;  
        }

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(OnBackgroundClickHandler);
            editOptionButton.onClick.AddListener(OnEditOption);
            // Has no effect if the child UI's Awake has not yet run, since ResetOption returns
            // while its initialize flag is false.
            guildOption.ResetOption();
        }

        protected override void Start()
        {
            base.Start();
            gameObject.SetActive(false);
        }

        [Handler]
        IEnumerator OnHandler(Show msg)
        {
            // The popup stays fully transparent while it is active and being filled over the next
            // frames, and becomes visible only right before Open.
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
            
            yield return null;

            guildOption.SetData(msg.DetailData.OptionData, msg.DetailData.BasicData.GuildName);

            yield return null;

            canvasGroup.alpha = 1;

            Open();
        }

        void OnBackgroundClickHandler()
        {
            Close();
            SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
        }

        void OnEditOption()
        {
            var req = new GuildMessage.ChangeGuildOptionData() { OptionData = guildOption.GetData() };
            req.Dispatch();

            Close();
            SoundModule.PlayUISound(UISound.Confirm, editOptionButton.gameObject);
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup;


        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ContentsGroup")]
        GuildOptionUI guildOption;

        [SceneObject("./EditGuildOptionButton")]
        Button editOptionButton;
    }
}
