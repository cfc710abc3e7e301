/*
 * Lists the cards changed by the renewal and opens a change log when one is tapped. Initilaize
 * clones the sample card once per entry under the list group and hooks each clone's click. Update
 * reuses those clones by index instead of creating new ones, and a tap dispatches
 * Call_CardChangedLogPopup with the tapped card's name.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using ZenviRen.Sound;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.Data;

namespace ZenviRen.UI
{
    public class ChangedCardListUI : MVUIPartBehaviour
    {
        public class Initilaize : MessageBase
        {
            public List<CardInfo> ChangedCardList;
        }

        public class Update : MessageBase
        {
            public List<CardInfo> ChangedCardList;
        }
        public class Call_CardChangedLogPopup : MessageBase
        {
            public string CardName;
        }

        [SceneObject("./CardListGroup")]
        Transform cardListGroup;
        [SceneObject("./CARD_Compact_RT")]
        CardView cardSample;

        [Handler]
        void Handler(Initilaize msg)
        {
            foreach (var changeCard in msg.ChangedCardList)
            {
                // Each clone is switched on, whatever the sample's own active state.
                var card = Object.Instantiate(cardSample, cardListGroup);
                card.SetActive(true);

                var handler = card.GetComponent<ShowDetailCardPointerHandler>();
                handler.OnClick += OnShowCardChangedLogPopup;

                var cardData = Data.DB.CardDataRepository.GetCardData(changeCard.CardName);
                // Level 0 is drawn as level 1, and the grayscale flag keeps the 0 visible;
                // CardRenewalModule gives that value to a card with no user row.
                var level = Mathf.Max(changeCard.Level, 1);

                var cardEntry = card.GetComponent<CardView>();
                cardEntry.Set(cardData, level, 0);
                cardEntry.IsGrayscale = (changeCard.Level == 0);
            }
        }

        [Handler]
        void Handler(Update msg)
        {
            // GetComponentsInChildren without arguments finds only active views, so a view hidden
            // by an earlier Update is not counted here, and entries past the found views are not
            // shown.
            var cardViews = new List<CardView>(cardListGroup.GetComponentsInChildren<CardView>());
            for (int i = 0; i < cardViews.Count; i++)
            {
                if (i < msg.ChangedCardList.Count)
                {
                    var changeCard = msg.ChangedCardList[i];

                    var cardData = Data.DB.CardDataRepository.GetCardData(changeCard.CardName);
                    var level = Mathf.Max(changeCard.Level, 1);

                    cardViews[i].SetActive(true);
                    cardViews[i].Set(cardData, level, 0);
                }
                else
                {
                    cardViews[i].SetActive(false);
                }
            }
        }

        void OnShowCardChangedLogPopup(CardView cardView)
        {
            // The name comes from the view itself, so it matches whatever the last Set call put on
            // that view.
            var cardInfo = cardView.GetCardInfo();


            new Call_CardChangedLogPopup {
                CardName = cardInfo.CardName
            }.Dispatch();

            SoundModule.PlayUISound(UISound.Click, this.gameObject);
        }
    }
}
