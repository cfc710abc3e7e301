/*
 * Shows one card slot on the wheel. Awake caches its RectTransform, card view and image effect.
 * SetSlot loads card data by name and then applies a state, and SetState switches between the
 * face, back and fade-out looks. CardWheel reads CardName to match slots to deck entries and Rect
 * to move them.
 */
using ZenviRen.Data;
using DG.Tweening;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    [DisallowMultipleComponent]
    public partial class CardWheelSlot : MonoBehaviour
    {
        public string CardName { get; private set; }
        public CardSlotState SlotState { get; private set; }

        public RectTransform Rect { get; private set; }

        private void Awake()
        {
            Rect = GetComponent<RectTransform>();
            cardView = GetComponent<CardViewImage>();
            cardImageEffect = transform.FindChildByName<UIEffect>("Image");
        }

        public void SetSlot(string cardName, int level, CardSlotState slotState)
        {
            // While DB.IsInitialized is false, only the grayscale flag is set. The name and state
            // are not stored, so CardName keeps its earlier value.
            if (DB.IsInitialized == false)
            {
                cardImageEffect = transform.FindChildByName<UIEffect>("Image");
                cardImageEffect.UseGrayscale = slotState == CardSlotState.Selected || slotState == CardSlotState.Neighboring;
                return;
            }
            else
            {
                var card = DB.CardDataRepository.GetCardData(cardName);
                CardName = cardName;
                cardView.Set(card, level);
            }

            SetState(slotState);
        }

        public void SetState(CardSlotState slotState)
        {
            SlotState = slotState;
            // A running fade is stopped first, so a slot leaving Clear doesn't keep fading. Every
            // other state then sets alpha back to 1.
            fadeTween?.Kill();
            var canvasGroup = transform.GetOrAddComponent<CanvasGroup>();
            var backSide = transform.FindChildByName<RectTransform>("BackSide");

            // Selected and Neighboring keep the face visible but gray it with different ramps from
            // the slot machine data. BackSide hides the card image and shows the BackSide child.
            switch (slotState)
            {
                case CardSlotState.Standard:
                    cardImageEffect.gameObject.SetActive(true);
                    backSide.gameObject.SetActive(false);
                    cardView.IsGrayscale = false;
                    canvasGroup.alpha = 1f;
                    break;
                case CardSlotState.Selected:
                    cardImageEffect.gameObject.SetActive(true);
                    backSide.gameObject.SetActive(false);
                    // 선택된 카드
                    cardImageEffect.GrayscaleRamp = DB.PresentationDataRepository.Data.SlotMachineData.StoppedSlotGradient;
                    cardView.IsGrayscale = true;
                    canvasGroup.alpha = 1f;
                    break;
                case CardSlotState.Neighboring:
                    cardImageEffect.gameObject.SetActive(true);
                    backSide.gameObject.SetActive(false);
                    // 선택된 카드의 인접 카드
                    cardImageEffect.GrayscaleRamp = DB.PresentationDataRepository.Data.SlotMachineData.NeighboringSlotGradient;
                    cardView.IsGrayscale = true;
                    canvasGroup.alpha = 1f;
                    break;
                case CardSlotState.BackSide:
                    cardImageEffect.gameObject.SetActive(false);
                    backSide.gameObject.SetActive(true);
                    cardView.IsGrayscale = false;
                    canvasGroup.alpha = 1f;
                    break;
                // Fades the whole slot to 0 over 0.7 s, the same delay after which CardWheel
                // destroys it.
                case CardSlotState.Clear:
                    cardImageEffect.gameObject.SetActive(true);
                    backSide.gameObject.SetActive(false);
                    cardView.IsGrayscale = true;
                    fadeTween = canvasGroup.DOFade(0f, 0.7f);
                    break;
            }
        }
    }
}
