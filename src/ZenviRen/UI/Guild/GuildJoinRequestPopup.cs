/*
 * Shows a popup listing pending guild join requests, filled from the list carried by a Show or
 * Update message. Awake wires the background and the close button to Close with a sound, then
 * deactivates the object so it stays hidden until a Show message arrives. The Show handler
 * activates it invisibly, fills the scroll list, then reveals and opens it; Update refills the
 * list in place without opening it. A null list is handled like an empty one and brings up the
 * noList object.
 */
using ZenviRen.Sound;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public partial class GuildJoinRequestPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public List<GuildJoinRequestScrollData> JoinRequestDataList;
        }

        public class Update : MessageBase
        {
            public List<GuildJoinRequestScrollData> JoinRequestDataList;
        }


        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./CloseButton")]
        private Button closeButton;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        public GuildJoinRequestPopup() : base() { }

        protected override void Awake()
        {
            base.Awake();

            //이벤트
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger.gameObject);
            });

            //초기화
            this.gameObject.SetActive(false);
        }

        [Handler]
        private IEnumerator OnHandler(Show msg)
        {
            // Alpha stays at zero through the frame in which the object is active but not yet
            // filled, so an empty popup never flashes on screen.
            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(true);
            yield return null;

            scrollRect.Init();
            if (msg.JoinRequestDataList != null)
            {
                scrollRect.SetData(msg.JoinRequestDataList);
                // A list with Count 0 shows noList; any entries hide it again.
                noList.SetActive(msg.JoinRequestDataList.Count == 0);
            }
            else
            {
                scrollRect.SetData(new List<IScrollItemData>());
                noList.SetActive(true);
            }

            canvasGroup.alpha = 1.0f;
            Open();
        }

        [Handler]
        private void OnHandler(Update msg)
        {
            // Unlike Show, this neither activates nor opens the popup, so an Update on a hidden
            // popup only changes its contents.
            scrollRect.Init();
            if (msg.JoinRequestDataList != null)
            {
                scrollRect.SetData(msg.JoinRequestDataList);
                noList.SetActive(msg.JoinRequestDataList.Count == 0);
            }
            else
            {
                scrollRect.SetData(new List<IScrollItemData>());
                noList.SetActive(true);
            }
        }
    }
}
