/*
 * Displays one row of mail rewards in the scroll list. Awake gathers the reward slots among the
 * children and wires each slot's card view to open a card detail popup. SetData fills the slots
 * from a MailRewardScrollData row and hides the unused ones. The first row is centered and later
 * rows are left-aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class MailRewardScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private HorizontalLayoutGroup horizontalLayoutGroup;

        /// <summary>
        /// Slots in child order; slot i shows the row's reward i.
        /// </summary>
        private List<RewardSlot_V2> rewardSlotList;

        protected override void Awake()
        {
            base.Awake();
            rewardSlotList = new List<RewardSlot_V2>(GetComponentsInChildren<RewardSlot_V2>());

            foreach (var rewardSlot in rewardSlotList)
            {
                // Clicking the compact card inside a slot dispatches OpenDetailCardPopup with the
                // card's data and level, with SetupUpgrade set.
                var pointerHandler = rewardSlot.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT");
                pointerHandler.OnClick = (cardView) =>
                {
                    var cardInfo = cardView.GetCardInfo();
                    
                    new OpenDetailCardPopup
                    {
                        CardData = CardDataRepository.GetCardData(cardInfo.CardName),
                        Level = cardInfo.Level,
                        SetupUpgrade = true
                    }.Dispatch();
                };
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            var rewardScrollData = scrollData as MailRewardScrollData;
            for (int i = 0; i < rewardSlotList.Count; i++)
            {
                // Slots beyond the row's reward count are hidden; a row of 2 fills slots 0 and 1
                // and hides the rest.
                if (i < rewardScrollData.RewardDataList.Count)
                {
                    //Product Type = Money 無法被 parse 為 ProductType, 只要判斷在 Enum 是否存在有該字串.
                    var data = rewardScrollData.RewardDataList[i];
                    ProductType productType;
                    // A ProductName that is a MoneyType value makes the slot Money, whatever the
                    // ProductType string says.
                    if (EnumImpl<MoneyType>.HasValue(data.ProductName))
                    {
                        productType = ProductType.Money;
                    }
                    else
                    {
                        productType = EnumEx.Parse<ProductType>(data.ProductType, false);
                    }

                    rewardSlotList[i].SetActive(true);
                    rewardSlotList[i].SetData(
                        new ProductData(
                            productType
                            , data.ProductName
                            , data.Count
                            )
                    );
                }
                else
                {
                    rewardSlotList[i].SetActive(false);
                }
            }

            // Row 0 is centered, so a single short row of up to three rewards sits in the middle;
            // later rows align left under the full row above.
            horizontalLayoutGroup.childAlignment = Index == 0 ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
        }
    }
}
