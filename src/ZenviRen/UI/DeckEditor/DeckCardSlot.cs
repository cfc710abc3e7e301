/*
 * A deck-type card slot that becomes draggable once a card is set, replays its empty-face flip
 * when cleared, and switches its effect selector between "Empty", "NotEmpty" and "NoEffect" while
 * a card is being dragged.
 */
using ZenviRen.DeckEditor;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI.DeckEditor
{
	public class DeckCardSlot : DeckEditorCardSlot
	{
		[SceneObject("./Effect")]
		StatusSelector dragEffectSelector;

		public override SlotType Type
		{
			get { return SlotType.Deck; }
		}

		protected override void Awake()
		{
			base.Awake();
		}

		public override void SetCard(CardElement element)
		{
			base.SetCard(element);

			Dragable = true;

			ShowDragEffect(false);
		}

		protected override void ResetCard()
		{
			base.ResetCard();

			ShowDragEffect(false);

			GetFlipEmptySequence(true).Play();
		}

		public void ShowDragEffect(bool isDrag)
		{
			if (isDrag)
			{
				// While a drag is in progress, the highlight shows whether this slot already holds
				// a card.
				dragEffectSelector.Set(CardData != null ? "NotEmpty" : "Empty");
			}
			else
			{
				dragEffectSelector.Set("NoEffect");
			}
		}
	}
}
