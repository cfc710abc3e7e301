/*
 * Shows one card cell in the collection view. A card can be drawn in grayscale when it is not
 * owned, or the cell can be an empty placeholder when no card is given. SetData looks up its child
 * objects by name if the scene references are not yet set. It can also install a click handler on
 * the card's detail pointer handler.
 */
namespace ZenviRen.UI
{
    using System;
    using Melvezo;
    using UnityEngine.UI;

    using EvtaRel.Data;
    using ZenviRen.Data;

    using ZenviRen.Protocol;
    using DG.Tweening;
    using UnityEngine;

    using UnityEngine.Rendering;

    using ZenviRen.Sound;
    using ZenviRen.UI.DeckEditor;
    using Object = UnityEngine.Object;

    public partial class CollectionsCardSlot : MVUIPartBehaviour
    {
        [SceneObject("./Card")]
        Button cardButton;
        [SceneObject("./Card/CARD_RT")]
        CardViewImage cardView;

        CardData cardData;

        public string CardName
        {
            // Returns an empty string instead of null when the slot has no card.
            get => cardData == null ? string.Empty : cardData.name;
        }

        public void SetData(CardData cardData, bool have, Action<CardView> onClick = null)
        {
            this.cardData = cardData;
            // These lookups by name cover the case where the scene references were not injected
            // before SetData is first called.
            if (cardButton == null)
                cardButton = transform.FindChildByName<Button>("Card");
            if (cardView == null)
                cardView = transform.FindChildByName<CardViewImage>("CARD_RT");
            if (empty == null)
                empty = transform.FindChildByName("Empty").gameObject;

            if (cardData != null)
            {
                empty.SetActive(false);

                cardView.SetActive(true);
                // Cards in this view are always drawn at level 1.
                cardView.Set(cardData, 1, 0);
                cardView.IsGrayscale = !have;

                cardButton.interactable = true;
            }
            else
            {
                empty.SetActive(true);

                cardView.SetActive(false);

                // An empty slot hides the card image and cannot be pressed.
                cardButton.interactable = false;
            }

            // When no handler is passed, any handler set by an earlier call stays in place.
            if (onClick != null)
                cardView.GetComponent<ShowDetailCardPointerHandler>().OnClick = onClick;
        }
    }
}
