/*
 * Shows a guild's details in a popup with a join button. Show fills GuildInfoView from the detail
 * data and keeps the basic data for the join button. A JoiningGuild message resizes the background
 * to one of two inspector heights, and hides or shows the join button according to IsJoin.
 * Pressing join dispatches Call_GuildJoinPopup with the kept basic data, then closes this popup
 * through QuickClose. A background tap closes it with the cancel sound.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildInfoPopup : BasePopup
    {
        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./BackGroup")]
        RectTransform backRectTF;
        [SceneObject("./ContentsGroup")]
        GuildInfoView guildInfo;
        [SceneObject("./JoinGuildButton")]
        Button joinGuildButton;

        /// <summary>
        /// Background heights for the two layouts; the one with the join button visible defaults to
        /// 100 units taller.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.TitleGroup("UnJoin")]
        private int UnJoinPopupHeight = 400;
        [SerializeField, Sirenix.OdinInspector.TitleGroup("Join")]
        private int JoinPopupHeight = 300;

        /// <summary>
        /// Holds the data from the latest Show; the join button sends whatever is held here.
        /// </summary>
        private GuildBasicData basicData;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });

            joinGuildButton.onClick.AddListener(() =>
            {
                var call = new UI.Guild.GuildMessage.Call_GuildJoinPopup();
                call.GuildBasicData = basicData;
                call.Dispatch();

                QuickClose();
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, joinGuildButton.gameObject);
            });

            gameObject.SetActive(false);
        }

        [Handler]
        private System.Collections.IEnumerator OnHandler(Show msg)
        {
            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(true);
            // The object is activated while transparent, and filling waits one frame before the
            // popup is revealed.
            yield return null;

            {
                basicData = msg.DetailData.BasicData;
                guildInfo.SetData(msg.DetailData);
                canvasGroup.alpha = 1.0f;
                Open();
            }
        }

        [Handler]
        private void OnHandler(GuildMessage.JoiningGuild msg)
        {
            if(msg.IsJoin)
            {
                // Only the Y size changes; the background width is kept.
                backRectTF.sizeDelta = backRectTF.sizeDelta.OverrideY(JoinPopupHeight);
                joinGuildButton.SetActive(false);
            }
            else
            {
                backRectTF.sizeDelta = backRectTF.sizeDelta.OverrideY(UnJoinPopupHeight);
                joinGuildButton.SetActive(true);
            }
        }

        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }
    }
}
