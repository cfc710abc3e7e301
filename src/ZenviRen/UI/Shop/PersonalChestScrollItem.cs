/*
 * One scroll row that shows up to as many cards as it has child slots. Awake builds a slot for
 * each direct child from its CardView, its "Text_Number" text and its "RecommendCard" object.
 * SetData fills slots from the row data in order and hides any slot beyond the list's length.
 */
using ZenviRen.Localization;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    public class PersonalChestScrollItem : ScrollItem
    {
        public class CardCountItem
        {
            public GameObject GameObject;
            public CardView CardView;
            public Text CountText;
            public GameObject NoHaveCard;
        }

        private List<CardCountItem> itemList;

        [SerializeField] private Color enableColor;
        [SerializeField] private Color disableColor;
        private PersonalChestScrollData data;
        
        protected override void Awake()
        {
            base.Awake();
            
            itemList = new List<CardCountItem>();
            // Each direct child is taken as one card slot, and slot order follows sibling order.
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                itemList.Add(new CardCountItem()
                {
                    GameObject = child.gameObject,
                    CardView = child.GetComponentInChildren<CardView>(),
                    CountText = child.FindChildByName<Text>("Text_Number"),
                    NoHaveCard = child.FindChildByName("RecommendCard").gameObject
                });
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            data = scrollData as PersonalChestScrollData;
            for (int i = 0; i < itemList.Count; ++i)
            {
                // Slots past the end of CardInfoList are hidden, so a row with 2 entries and 4
                // slots shows only the first two.
                if (i < data.CardInfoList.Count)
                {
                    PersonalChestScrollData.CardInfo cardInfo = data.CardInfoList[i];
                    itemList[i].GameObject.SetActive(true);
                    itemList[i].CardView.Set(ZenviRen.Data.DB.CardDataRepository.GetCardData(cardInfo.CardName), 1, 0);
                    // A card with none left is grayed out and its count drawn in disableColor; any
                    // other count uses enableColor.
                    itemList[i].CardView.IsGrayscale = cardInfo.RemainCount == 0;
                    itemList[i].CountText.color = cardInfo.RemainCount != 0 ? enableColor : disableColor;
                    // Remaining over total, e.g. "2 / 5".
                    itemList[i].CountText.text = string.Format("{0} / {1}", cardInfo.RemainCount, cardInfo.TotalCount);
                    itemList[i].CountText.SetActive(true);
                    // The "RecommendCard" marker is shown only for cards the player does not own.
                    itemList[i].NoHaveCard.SetActive(!cardInfo.IsMyCard);
                }
                else
                {
                    itemList[i].GameObject.SetActive(false);
                }
            }
        }
    }
}
