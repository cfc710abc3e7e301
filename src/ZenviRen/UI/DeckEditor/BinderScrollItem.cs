/*
 * Represents one row of the binder scroll view. BinderScrollData holds the row's card elements,
 * and BinderScrollItem fills its child BinderCardSlots from them in order. The static slotCount,
 * set by BinderContainer, decides how many slots are active.
 */
using ZenviRen.Data;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI.DeckEditor
{
	public class BinderScrollData : IScrollItemData
	{
		public List<ZenviRen.DeckEditor.CardElement> CardElementList;
	}

	public class BinderScrollItem : ScrollItem
	{
		public static int slotCount = 3;

		public List<BinderCardSlot> slotList;

		BinderScrollData data;

		protected override void Awake()
		{
			base.Awake();

			// Slots are collected in child order. Element i of the row data goes to slotList[i].
			slotList = new List<BinderCardSlot>(GetComponentsInChildren<BinderCardSlot>());
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// The loop runs slotCount times, so slotList needs at least slotCount entries.
			for (int i = 0; i < slotCount; i++)
			{
				slotList[i].SetCard(null);
			}
		}


		public override void SetData(IScrollItemData scrollData)
		{
            data = scrollData as BinderScrollData;
			// Low graphics quality skips all flip tweens and sets slots directly.
			bool useAni =  !GraphicsConfig.IsLowQuality;

			Sequence seq = DOTween.Sequence();

            for (int i = 0; i < slotList.Count; i++)
            {
				slotList[i].SetActive(i < slotCount);
				if (i < data.CardElementList.Count)
				{
					if (useAni)
					{
						// Each slot's flip starts 0.05 s after the previous one, so slot 2 starts
						// at 0.1 s. The flip is immediate when the slot already shows the same
						// card data.
						seq.Insert(i * 0.05f, slotList[i].GetFlipFrontsideSequence(slotList[i].CardData == data.CardElementList[i].CardData));
					}
					slotList[i].SetCard(data.CardElementList[i], useAni);
				}
				else
				{
					if (useAni)
					{
						slotList[i].GetFlipEmptySequence(true).Play();
					}
					else
					{
						slotList[i].SetCard(null);
					}
				}
			}

			//Play
			if (useAni)
			{
				seq.Play();
			}
		}
	}
}
