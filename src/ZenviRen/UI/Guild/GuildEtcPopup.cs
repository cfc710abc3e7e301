/*
 * Shows the guild's extra-actions menu. The Show handler stores the detail data and decides from
 * the viewer's grade which buttons appear. Each button closes the menu quickly and opens another
 * popup by dispatching a message. Disband and leave first ask for confirmation through a red
 * dialogue whose confirm callback sends the request. guildDetailData must be set by a Show message
 * before the notice button is used.
 */
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Guild;
using ZenviRen.UI.Modal;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildEtcPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ButtonConfig")]
        Button configButton;
        [SceneObject("./ButtonJoinRequest")]
        Button joinRequestButton;
        /// <summary>
        /// The same object is bound both as a Button and as a StatusSelector, and the latter drives
        /// the join-request new mark.
        /// </summary>
        [SceneObject("./ButtonJoinRequest")]
        StatusSelector joinRequestButtonStatus;
        [SceneObject("./ButtonNotice")]
        Button noticeButton;
        [SceneObject("./ButtonAuthority")]
        Button optionButton;
        [SceneObject("./ButtonDismantling")]
        Button deleteButton;
        [SceneObject("./ButtonLeaveGuild")]
        Button leaveButton;

        /// <summary>
        /// Set only when a Show message is handled; the notice button reads from it.
        /// </summary>
        GuildDetailData guildDetailData;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(delegate
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });

            configButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildMessage.Call_GuildGradePopup().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, configButton.gameObject);
            });
            joinRequestButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildMessage.Call_GuildJoinRequestPopup().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, joinRequestButton.gameObject);
            });
            noticeButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildNoticePopup.Show
                {
                    // Reads Notice through its censoring getter, so the notice popup receives the
                    // filtered text.
                    Notice = guildDetailData.OptionData.Notice,
                }.Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, noticeButton.gameObject);
            });
            optionButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildMessage.Call_GuildOptionPopup().Dispatch(null);
                SoundModule.PlayUISound(UISound.Click, optionButton.gameObject);
            });
            // Disbanding is only requested from the dialogue's confirm callback,
            // OnConfirmDisbandGuild.
            deleteButton.onClick.AddListener(delegate
            {
                QuickClose();
                new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Dismantle"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                    OnConfirmAction = OnConfirmDisbandGuild,
                    Color = FrameColor.Red,
                }.Dispatch(null);
            });
            leaveButton.onClick.AddListener(delegate
            {
                // Here the dialogue is dispatched before QuickClose, the reverse of the disband
                // button's order.
                new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Leave"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                    OnConfirmAction = OnConfirmLeaveGuild,
                    Color = FrameColor.Red,
                }.Dispatch(null);
                QuickClose();
            });
            this.gameObject.SetActive(value: false);
        }
        #region 핸들러
        [Melvezo.Handler]
        IEnumerator OnHandler(Show msg)
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);

            // Waits one frame with the group transparent before applying the grade rules and
            // revealing the menu.
            yield return null;
            guildDetailData = msg.DetailData;
            // MyMemberData must be non-null, since its Grade is read below.
            var myM = msg.MyMemberData;

            // Grades are compared by their enum order. CoLeader and above see the management
            // buttons, only a Leader sees disband, and every grade below Leader sees leave
            // instead, so each viewer gets exactly one of the two.
            configButton.SetActive(myM.Grade >= Grade.CoLeader);
            joinRequestButton.SetActive(myM.Grade >= Grade.CoLeader);
            optionButton.SetActive(myM.Grade >= Grade.CoLeader);
            noticeButton.SetActive(myM.Grade >= Grade.CoLeader);
            deleteButton.SetActive(myM.Grade == Grade.Leader);
            leaveButton.SetActive(myM.Grade < Grade.Leader);
            
            // The second entry of GuildModule.Guild_State switches the join-request new mark on or
            // off.
            joinRequestButtonStatus.GetComponent<StatusSelector>().Set(((GuildModule.Guild_State[1]) ? ReddotIndicator.ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicator.ReddotIndicatorModule.NEW_MARK_OFF));

            canvasGroup.alpha = 1f;
            Open();
        }
        #endregion
        #region 모달
        /// <summary>
        /// Static, so they need no popup instance when the dialogue confirms.
        /// </summary>
        static void OnConfirmDisbandGuild()
        {
            new GuildMessage.DisbandGuild().Dispatch(null);
        }

        static void OnConfirmLeaveGuild()
        {
            new GuildMessage.LeaveGuild().Dispatch(null);
        }
        #endregion
    }
}
