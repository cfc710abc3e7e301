/*
 * Tracks the card renewal period and the cards it changes. IsValidTime compares the current UTC
 * time with the repository's open flag and end time. ChangedCardInfoList rebuilds RenewalCards
 * from the repository's pre-renewal card names and the user's card rows. The IsRenewal query and
 * the notice popup call rebuild the list before reading it, and the handler for the notice's
 * confirm message checks the period again before switching state.
 */
using System;
using System.Collections.Generic;


using SilvervineServerEngine;

using Melvezo;
using ZenviRen.Protocol;
using EvtaRel;
using SELRINOR.Network;

using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.Sound;
using ZenviRen.Data;
using Client = ZenviRen.Data.DB;

namespace ZenviRen
{
    class CardRenewalModule : Module
    {
        [Injection] ServerDataModule serverData;

        public class IsRenewal : QueryBase
        {
            public string CardName;
            public IsRenewal(string cardName)
            {
                this.CardName = cardName;
            }
        }

        /// <summary>
        /// Null until ChangedCardInfoList first runs; both reads in this class come right after a
        /// rebuild.
        /// </summary>
        public List<CardInfo> RenewalCards { get; private set; }

        /// <summary>
        /// The notice was opened since login (the main menu opens it once).
        /// </summary>
        public bool IsNoticeShown;

        [Handler]
        bool Handler(IsRenewal msg)
        {
            // Outside the period the answer is false, RenewalCards is not rebuilt, and no message
            // is shown.
            if (IsValidTime(false) == false)
            {
                return false;
            }

            ChangedCardInfoList();

            return RenewalCards.Exists(cardInfo =>
            {
                return cardInfo.CardName == msg.CardName;
            });
        }

        [Handler]
        void Handler(DecomposeNoticePopup.GoDecomposeScene msg)
        {
            if(IsValidTime(true) == false)
            {
                return;
            }

            // Reached only while the period is open; otherwise the player sees the end notice and
            // the state does not change.
            new MVStateModule.SwitchToState(MVStateModule.State.Decompose).Dispatch();
        }

        // UI 연출
        public void OpenDecomposeNoticePopup()
        {
            ChangedCardInfoList();

            // 덱 정리 시작 안내 팝업
            new ModalModule.OpenDecomposeNoticePopupCall
            {
                EndTime = Client.CardRenewalDataRepository.EndTime,
                ChangedCardInfoList = RenewalCards,
            }.Dispatch();
        }

        public bool IsValidTime(bool showMessage)
        {

            var currentTime = Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC);

            // The end time is inclusive: a current time equal to EndTime still counts as open, but
            // only if IsOpen is also set.
            var inTime = Client.CardRenewalDataRepository.IsOpen && currentTime <= Client.CardRenewalDataRepository.EndTime;

            if(showMessage && inTime == false)
            {
                // 시간이 지나 완료되었다는 내용 팝업
                new ModalModule.OpenDialogueMessage
                {
                    Description = Client.LocalizationDataRepository.TranslateText("Text/Renewal/End/Notice"),
                    ConfirmText = Client.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                }.Dispatch();
            }

            return inTime;
        }

        public void ChangedCardInfoList()
        {
            RenewalCards = new List<CardInfo>();

            var allBeforeCard = Client.CardRenewalDataRepository.GetAllBeforeCard();
            foreach(var beforeCard in allBeforeCard)
            {
                var row = serverData.User.Card.ReadByKey(beforeCard);
                // A card with no row in the user's card data gets Level 0, which ChangedCardListUI
                // draws grayed at level 1.
                RenewalCards.Add(new CardInfo { CardName = beforeCard.RawValue, Level = row == null ? 0 : row.level });
            }
        }
    }
}
