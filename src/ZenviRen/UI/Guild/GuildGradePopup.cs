/*
 * Shows the guild member list so members' grades can be changed; a Show message opens it and an
 * Update message refills it while it is open. Show sets the alpha to 0, activates the object and
 * waits one frame. It then resets the static state in GuildGradeScrollItem, refills the scroll
 * list from a copy of the member list, restores the alpha and opens. Update does the same reset
 * and refill without opening. The reset must come before SetData, because each row reads MyData
 * and tracks the Leader row while its data is being set.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildGradePopup : BasePopup
    {
        [SceneObject("./")]
        CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./CloseButton")]
        Button closeButton;
        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, bgTrigger.gameObject);
            });

            // The popup starts inactive and is only activated by a Show message.
            gameObject.SetActive(false);
        }

        [Handler]
        private System.Collections.IEnumerator OnHandler(Show msg)
        {
            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(true);
            // The object is activated while fully transparent, and filling waits one frame so the
            // rows are never seen half built.
            yield return null;

            GuildGradeScrollItem.MyData = msg.MyMemberData;
            // Clearing the Leader tracking stops a row from an earlier fill from being demoted
            // when this fill's Leader row is set.
            GuildGradeScrollItem.MasterData = null;
            GuildGradeScrollItem.MasterItem = null;
            scrollRect.Init();
            scrollRect.SetData(msg.DetailData.GetCopiedMemberList());
            canvasGroup.alpha = 1.0f;
            Open();
        }

        [Handler]
        private void OnHandler(Update msg)
        {
            GuildGradeScrollItem.MyData = msg.MyMemberData;
            GuildGradeScrollItem.MasterData = null;
            GuildGradeScrollItem.MasterItem = null;
            // Init runs before each SetData here as well as in Show, so an update rebuilds the
            // list the same way an open does.
            scrollRect.Init();
            scrollRect.SetData(msg.DetailData.GetCopiedMemberList());
        }

        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }

        public class Update : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }
    }
}
