/*
 * Renders one mailbox row. SetData unpacks the MailBoxScrollData handed in by the scroll rect,
 * then fills the title, description and remaining time, and shows either the first reward or a
 * Confirm label. Clicking the reward button dispatches RequestMailReward with the row's current
 * mail, which the controller handles by delivering and removing that mail.
 */
namespace ZenviRen.UI
{
    using System;
    using System.Linq;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Sound;
    using DG.Tweening;
    using Melvezo;
    using SilvervineServerEngine;
    using UnityEngine;
    using UnityEngine.UI;

    public class MailBoxScrollItem : ScrollItem
    {
        #region Scene Object

        [SceneObject("./TitleText")]
        private Text titleText;

        [SceneObject("./DescriptionText")]
        private Text descriptionText;

        [SceneObject("./RemainTimeText")]
        private Text remainTimeText;

        [SceneObject("./RewardButton")]
        private Button rewardButton;

        [SceneObject("./RewardIcon")]
        private RewardIcon rewardIcon;

        [SceneObject("./ValueText")]
        private Text countText;

        #endregion

        /// <summary>
        /// The click handler sends whichever mail the latest SetData bound.
        /// </summary>
        private MailUIData mailUIData;

        protected override void Awake()
        {
            base.Awake();
            this.rewardButton.onClick.AddListener(RewardButtonClick);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects MailBoxScrollData; any other row type makes the as-cast yield null and the
            // member access throw.
            this.mailUIData = (scrollData as MailBoxScrollData).MailUIData;
            titleText.CheckDefaultFont().text = this.mailUIData.Title;
            descriptionText.CheckDefaultFont().text = this.mailUIData.Description;
            // Remaining time shows only its largest unit. A span of 2 days 5 hours uses the days
            // text with 2; 0 days 3 hours uses hours with 3; under an hour gives a minutes and
            // seconds pair. When days, hours and minutes are all zero or negative, no branch runs
            // and the text keeps its earlier value.
            var span = this.mailUIData.ExpireTime - Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            if (span.Days > 0)
            {
                var day = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Days"), span.Days.ToString());
                remainTimeText.CheckDefaultFont().text = day;
            }
            else if (span.Hours > 0)
            {
                var hour = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Hours"), span.Hours.ToString());
                remainTimeText.CheckDefaultFont().text = hour;
            }
            else if (span.Minutes > 0)
            {
                var minute = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), span.Minutes.ToString());
                var second = string.Format(LocalizationDataRepository.TranslateText("Text/Time/Seconds"), span.Seconds.ToString());
                remainTimeText.CheckDefaultFont().text = string.Format("{0:00}:{1:00}", minute, second);
            }

            // A mail with no reward gets a Confirm button and hides its reward icon and count; a
            // mail with rewards shows them again on a reused row.
            if (!this.mailUIData.RewardData.Any())
            {
                var text = this.rewardButton.gameObject.FindChildByName<Text>("RewardText");
                var text_disable = this.rewardButton.gameObject.FindChildByName<Text>("RewardTextDisable");
                text.SetTextTranslator("Text/Button/Confirm");
                text_disable.SetTextTranslator("Text/Button/Confirm");
                this.rewardIcon.SetActive(false);
                this.countText.SetActive(false);
            }
            else
            {
                // The row shows just the first product's icon and count.
                this.rewardIcon.SetData(this.mailUIData.FirstProductType, this.mailUIData.FirstProductName);
                this.rewardIcon.SetActive(true);

                countText.CheckDefaultFont().text = this.mailUIData.FirstProductCount.ToString();
                this.countText.SetActive(true);
            }
        }

        void RewardButtonClick()
        {
            var msg = new MailBoxUIMessage.RequestMailReward();
            msg.MailUIData = this.mailUIData;
            msg.Dispatch();
            SoundModule.PlayUISound(UISound.Click, this.rewardButton.gameObject);
        }
    }
}
