/*
 * Runs the mailbox popup. Initialize syncs the mail module, opens the popup and fills the scroll
 * list through a GetMailDataList query. Later UpdateMailDataList messages refill the list after
 * rewards are claimed. SetData wraps each mail in a MailBoxScrollData row, toggles the empty-box
 * placeholder and the get-all button, and shows the mail count. Opening the popup and finishing
 * its close tween each dispatch a Tapjoy placement message.
 */
namespace ZenviRen.UI
{
    using System;
    using System.Collections.Generic;
    using static ZenviRen.Data.DB;
    using ZenviRen.Sound;
    using DG.Tweening;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public class MailBoxPopup : BasePopup
    {
        #region Scene Object

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./MailNumber")]
        private Text countText;

        [SceneObject("./GetAllButton")]
        private Button getAllButton;

        [SceneObject("./CloseButton")]
        private Button closeButton;

        /// <summary>
        /// Shown while the box holds no mail.
        /// </summary>
        [SerializeField]
        private GameObject noMail;

        #endregion

        private MailModule mailModule;

        protected override void Awake()
        {
            base.Awake();
            this.bgTrigger.AddListener(this.Close);
            this.bgTrigger.AddListener(() => { SoundModule.PlayUISound(UISound.Cancel, this.bgTrigger.gameObject); });
            this.closeButton.onClick.AddListener(this.Close);
            this.closeButton.onClick.AddListener(() => { SoundModule.PlayUISound(UISound.Cancel, this.closeButton.gameObject); });

            this.getAllButton.SetActive(false);
            var rectTrans = this.closeButton.gameObject.GetComponent<RectTransform>();
            rectTrans.SetLocalPositionX(0);
            this.scrollRect.Init();

            // Starts hidden; Open inside Initialize's sync callback makes it visible.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Receives the controller's refreshed list after a claimed mail is removed, so claimed
        /// rows disappear without reopening the popup.
        /// </summary>
        [Handler]
        private void UpdateMailDataList(MailBoxUIMessage.UpdateMailDataList msg)
        {
            this.SetData(msg.MailDataList);
        }

        public void Initialize()
        {
            if (this.mailModule == null)
            {
                this.mailModule = GameSystem.FindModule<MailModule>();
            }

            // Opening and querying wait for the sync callback, so the list is read only after
            // syncing. If the query goes unanswered, the popup opens without calling SetData.
            this.mailModule.Sync(() =>
            {
                this.Open();

                var getListMsg = new MailBoxUIMessage.GetMailDataList();
                if (getListMsg.Query())
                {
                    this.SetData(getListMsg.MailDataList);
                }

                var msg = new ToyModule.CreateTapjoyPlacement
                {
                    placementID = "EnterInventory",
                };
                msg.Dispatch();
            });
        }

        private void SetData(List<MailUIData> mailDataList)
        {
            var data = new List<IScrollItemData>();

            foreach (var mailData in mailDataList)
            {
                data.Add(new MailBoxScrollData
                {
                    MailUIData = mailData,
                });
            }

            // An empty mail list still goes to the scroll rect as an empty list, together with the
            // no-mail placeholder and a disabled get-all button.
            if (data.Count > 0)
            {
                this.scrollRect.SetData(data);
                this.noMail.SetActive(false);
                this.getAllButton.interactable = true;
            }
            else
            {
                this.scrollRect.SetData(new List<IScrollItemData>());
                this.noMail.SetActive(true);
                this.getAllButton.interactable = false;
            }

            // Get-all stays disabled unless at least one mail is not a random box, matching the
            // controller's claim-all filter. For example, two mails that are both random boxes
            // leave it disabled even though the list is not empty.
            if(!mailDataList.Exists(x=>!x.IsRandomBox))
            {
                this.getAllButton.interactable = false;
            }

            this.countText.SetTextTranslator("Text/Count", mailDataList.Count);
        }

        public override Tween GetCloseSequence()
        {
            // A destroyed Unity object compares equal to null here, and then no tween is returned.
            if (this.gameObject == null)
            {
                return null;
            }

            // The exit placement is sent only once the base close tween completes.
            return base.GetCloseSequence().OnComplete(() =>
            {
                var msg = new ToyModule.CreateTapjoyPlacement
                {
                    placementID = "ExitInventory",
                };
                msg.Dispatch();
            });
        }
    }

}
