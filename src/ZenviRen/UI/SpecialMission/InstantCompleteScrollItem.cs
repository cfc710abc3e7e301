/*
 * Shows one group of instant-completion rewards as a row of reward slots. SetData sorts the
 * rewards, reuses or creates one slot per reward, hides leftover slots, and wires each slot's card
 * tap to the detail card popup. The result popup later calls SetSingle and Play to change the
 * title and run the reveal state. A card level update refreshes the matching slots in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;
using EvtaRel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	public partial class InstantCompleteScrollItem : ScrollItem
	{
		[SceneObject("./")] private StateSelector.StateSelector_V3 selector = null;
		[SceneObject("./ScrollItemTitle")] private Text countText = null;
		[SceneObject("./RewardListGroup")] private Transform rewardListGroup = null;

		private InstantCompleteScrollData data = null;

		/// <summary>
		/// Slots are pooled across SetData calls, and slot i always shows the i-th sorted reward,
		/// which the level-up handler relies on.
		/// </summary>
		private List<RewardSlot_V2> rewardSlotList = new List<RewardSlot_V2>();
		
		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as InstantCompleteScrollData;
			
			selector.Set("Initialize");
			// The line object is shown for every entry except the first.
			line.SetActive(data.Index > 0);

			countText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteScrollItem/ScrollItemTitle/858E1167", data.Index + 1);

			// Gold sorts first and Exp second, with everything else after; List.Sort is not
			// stable, so the order among the remaining rewards is not guaranteed.
			data.RewardDataList.Sort((a, b) => ProductNameToInt(a.ProductName).CompareTo(ProductNameToInt(b.ProductName)));

			var rewardSlotPrefab = BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2);
			for (int i = 0; i < data.RewardDataList.Count; i++)
			{
				var rewardData = data.RewardDataList[i];
				RewardSlot_V2 rewardSlot = null;
				if (i < rewardSlotList.Count)
				{
					rewardSlot = rewardSlotList[i];
					rewardSlot.SetActive(true);
				}
				else
				{
					rewardSlot = GameObject.Instantiate(rewardSlotPrefab, rewardListGroup);
					rewardSlotList.Add(rewardSlot);
				}

				// Names that are money types are shown as money whatever the stored product type
				// says; other rewards parse their type string.
				var productType = (MoneyType.HasValue(rewardData.ProductName)) ? ProductType.Money : EnumEx.Parse<ProductType>(rewardData.ProductType);
				rewardSlot.SetData(new ProductData(
					productType,
					rewardData.ProductName,
					rewardData.Count,
					null));

				var button = rewardSlot.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT");
				// The handler is assigned rather than added, so reusing a slot replaces its
				// handler instead of stacking a second one.
				button.OnClick = (cardView) =>
				{
					var info = cardView.GetCardInfo();
					new ModalModule.OpenDetailCardPopup()
					{
						CardData = CardDataRepository.GetCardData(info.CardName),
						Level = info.Level,
						SetupUpgrade = true,
					}.Dispatch();
				};
			}

			// Slots left over from a larger earlier group are hidden; for example, 5 pooled slots
			// with 3 rewards hides slots 3 and 4.
			for (int i = data.RewardDataList.Count; i < rewardSlotList.Count; i++)
			{
				rewardSlotList[i].SetActive(false);
			}
		}

		public void SetSingle()
		{
			countText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteScrollItem/ScrollItemTitle/06712D03");
		}

		public void Play()
		{
			selector.Set("Play");
		}

		[Handler]
		private void Handler(CardLevelUpModule.UpdateCardLevel msg)
		{
			// Rebuilds only the slots whose reward name equals the updated card, relying on slot
			// and reward indexes matching.
			for (int i = 0; i < data.RewardDataList.Count; i++)
			{
				var rewardData = data.RewardDataList[i];
				if (msg.CardName == rewardData.ProductName)
				{
					var productType = (MoneyType.HasValue(rewardData.ProductName)) ? ProductType.Money : EnumEx.Parse<ProductType>(rewardData.ProductType);
					rewardSlotList[i].SetData(new ProductData(
						productType,
						rewardData.ProductName,
						rewardData.Count,
						null));
				}
			}
		}

		/// <summary>
		/// Any name other than Gold or Exp maps to 3, so all such rewards tie and sort after those
		/// two.
		/// </summary>
		private int ProductNameToInt(string productName)
		{
			switch (productName)
			{
				case "Gold": return 0;
				case "Exp": return 1;
				default: return 3;
			}
		}
	}
}
