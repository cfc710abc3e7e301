/*
 * Shows the renewal period as a date range and the changed cards, graying each one whose name is
 * not among cardModule's cards. Confirming closes the popup and sends GoDecomposeScene, which
 * CardRenewalModule handles by checking the period again before switching to the decompose state.
 * Tapping the background only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Sirenix.Utilities;
using SilvervineServerEngine;
using Client = ZenviRen.Data.DB;

using Melvezo;
using ZenviRen.Sound;
using EvtaRel;
using ZenviRen.Protocol;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class DecomposeNoticePopup : BasePopup
    {
        public class GoDecomposeScene : MessageBase
        {
        }

        [Injection] CardModule cardModule;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./Text_Title")]
        Text titleText;
        [SceneObject("./ConfirmButton")]
        Button confirmButton;
        [SceneObject("./ScrollRect/Content")]
        Transform content;

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(() =>
            {
                // Closing through the background skips GoDecomposeScene, so no state change
                // follows.
                Close();
                SoundModule.PlayUISound(UISound.Cancel, this.bgTrigger);
            });

            this.confirmButton.onClick.AddListener(() =>
            {
                QuickClose();
                SoundModule.PlayUISound(UISound.Click, this.confirmButton);

                new GoDecomposeScene().Dispatch();
            });
        }

        public void Initialize(Timestamp endTime, List<CardInfo> cardInfoList)
        {
            // Both times are held in UTC and converted to the device's local zone only for
            // display.
            var startTime = Client.CardRenewalDataRepository.DisplayStartTime.ToDateTime(Timezone.UTC);

            var localStartTime = TimeZone.CurrentTimeZone.ToLocalTime(startTime);
            var localEndTime = TimeZone.CurrentTimeZone.ToLocalTime(endTime.ToDateTime(Timezone.UTC));

            var formatStartMonth = localStartTime.Month;
            var formatStartDay = localStartTime.Day;

            // The end time is exclusive for display: an end at local 00:00 on 3/15 titles the
            // period as ending 3/14, giving for example 3/1 ~ 3/14.
            var lastDay = localEndTime.AddDays(-1);
            var formatEndMonth = lastDay.Month;
            var formatEndDay = lastDay.Day;

            var title = $"{formatStartMonth}/{formatStartDay} ~ {formatEndMonth}/{formatEndDay}";
            titleText.GetComponent<TextTranslator>().SetStringFormatArgs(title);
            titleText.GetComponent<TextTranslator>().ApplyTranslate();

            // Names of all cards from cardModule, kept as a set so each membership check below is
            // a lookup.
            var myDeckCards = this.cardModule.GetAllCards().Select(x => x.cardName.RawValue).ToHashSet();

            foreach (var cardInfo in cardInfoList)
            {
                var card = UnityEngine.Object.Instantiate(IxmeZa.BundleResources.Load<CardView>(UIPrefabPath.CARD_Compact_RT), content);

                var cardData = Data.DB.CardDataRepository.GetCardData(cardInfo.CardName);
                // Level is raised to at least 1 for drawing; grayscale here depends on the card
                // set, not on the level.
                var level = Mathf.Max(cardInfo.Level, 1);

                card.Set(cardData, level, 0);
                card.IsGrayscale = !myDeckCards.Contains(cardInfo.CardName);
            }

            Open();
        }
    }
}
