/*
 * Pops up next to a guild member entry with the grade actions the viewing player may use, and
 * turns a choice into a GuildMessage. Show stores the target member and the viewer's own data,
 * which ChangeLeader, ChangeMemberGrade and KickMember read later, so Show must run before any
 * button is used. Handing over leadership and kicking go through a confirmation dialog, while the
 * other grade changes are sent at once; every path ends by closing the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using DG.Tweening;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI.Guild
{
    public class MemberGradePopup : BasePopup
    {
        public class Show : MessageBase
        {
            public Transform PopupRoot;
            public GuildMemberScrollData MemberData;
            public GuildMemberScrollData MyData;
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup;
        
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        
        [SceneObject("./Frame")]
        Transform frame;

        [SceneObject("./ButtonLeader")]
        Button leaderButton;

        [SceneObject("./ButtonCoLeader")]
        Button coLeaderButton;

        [SceneObject("./ButtonElder")]
        Button elderButton;

        [SceneObject("./ButtonMember")]
        Button memberButton;

        [SceneObject("./ButtonKick")]
        Button kickButton;

        
        GuildMemberScrollData memberData;
        GuildMemberScrollData myData;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the background closes the popup without sending anything.
            bgTrigger.AddListener( Close );
            
            leaderButton.onClick.AddListener( ChangeLeader );

            coLeaderButton.onClick.AddListener(() => {
                ChangeMemberGrade(Grade.CoLeader);
            });

            elderButton.onClick.AddListener(() => {
                ChangeMemberGrade(Grade.Elder);
            });

            memberButton.onClick.AddListener(() => {
                ChangeMemberGrade(Grade.Member);
            });

            kickButton.onClick.AddListener( KickMember );

            gameObject.SetActive( false );
        }

        [Handler]
        IEnumerator OnHandler( Show msg )
        {
            // The popup stays active but invisible for one frame before it is placed and its
            // buttons are set, and is then revealed at full alpha.
            canvasGroup.alpha = 0f;
            gameObject.SetActive( true );
            
            yield return null;

            memberData = msg.MemberData;
            myData = msg.MyData;
            // The frame is moved to PopupRoot's world position.
            frame.position = msg.PopupRoot.position;

            // Button visibility follows the viewer's grade: only a leader can hand over leadership
            // or make co-leaders, while co-leaders and above can set elder or member and kick; the
            // >= checks rely on the numeric order of Grade.
            leaderButton.gameObject.SetActive( msg.MyData.Grade == Grade.Leader );
            coLeaderButton.gameObject.SetActive( msg.MyData.Grade == Grade.Leader );
            elderButton.gameObject.SetActive( msg.MyData.Grade >= Grade.CoLeader );
            memberButton.gameObject.SetActive( msg.MyData.Grade >= Grade.CoLeader );
            kickButton.gameObject.SetActive( msg.MyData.Grade >= Grade.CoLeader );

            canvasGroup.alpha = 1f;
            Open();
        }

        void ChangeLeader()
        {
            // Names are wrapped in a white rich-text color tag before being placed into the
            // translated text.
            string charName = string.Format(
                "<color=\"FFFFFF\">{0}</color>", memberData.CharacterName );
            string myCharName = string.Format(
                "<color=\"FFFFFF\">{0}</color>", myData.CharacterName );
            
            // The translated text takes the target's name as {0} and the viewer's own name as {1}.
            string comment = string.Format(
                ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/LeaderMandate"), charName, myCharName );
            string confirmText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            string cancelText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Cancel");

            new ModalModule.OpenDialogueMessage()
            {
                Description = comment,
                ConfirmText = confirmText,
                CancelText = cancelText,
                OnConfirmAction = () =>
                {
                    // Confirming routes through ChangeMemberGrade, which sends the change and
                    // closes the popup; cancelling just closes it.
                    ChangeMemberGrade(Grade.Leader);
                },
                OnCancelAction = Close
            }.Dispatch();
        }

        void ChangeMemberGrade( Grade grade )
        {
            new GuildMessage.ChangeMemberGrade()
            {
                // The message carries a new GuildMemberScrollData built from memberData with only
                // Grade replaced, rather than memberData itself.
                MemberData = new GuildMemberScrollData(memberData){ Grade = grade }
            }.Dispatch();

            Close();
        }

        void KickMember()
        {
            string charName = string.Format(
                "<color=\"FFFFFF\">{0}</color>", memberData.CharacterName );
                    
            // Both format slots receive the target's name.
            string comment = string.Format(
                ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Kick"), charName, charName );
            string confirmText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            string cancelText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Cancel");

            new ModalModule.OpenDialogueMessage()
            {
                Description = comment,
                ConfirmText = confirmText,
                CancelText = cancelText,
                OnConfirmAction = () =>
                {
                    new GuildMessage.KickMember()
                    {
                        // The kick identifies the member by character name alone.
                        MemberName = memberData.CharacterName
                    }.Dispatch();

                    Close();
                },
                OnCancelAction = Close
            }.Dispatch();
        }
    } //class : MemberGradePopup
} //namespace ZenviRen.UI.Guild
