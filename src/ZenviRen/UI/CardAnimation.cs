/*
 * Builds DOTween sequences for a card view. A flip squeezes the card edge-on, changes its face or
 * visibility at the midpoint, and scales it back. CardAnimationEx attaches the component on
 * demand. It also chains a staggered reveal for a list of cards: each card flips to its back or
 * goes empty, its data is set, and then each card with data flips to its front. The sequences are
 * returned unplayed, and the caller plays or nests them.
 */
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Color = UnityEngine.Color;
using Sequence = DG.Tweening.Sequence;

namespace ZenviRen.UI
{
    public class CardAnimation : MVUIPartBehaviour
    {
        [SerializeField]
        [LabelText("Duration")]
        private float duration = 0.22f;

        [SerializeField]
        [LabelText("Y Scale")]
        private float yScale = 1.3f;

        [SerializeField]
        [LabelText("Open Ease")]
        private Ease openEase = Ease.InExpo;

        [SerializeField]
        [LabelText("Reverse Ease")]
        private Ease reverseEase = Ease.OutSine;

        public CardView cardView;

        public Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
        {
            // With the default 0.22 each half takes 0.11 s. The immediate mode multiplies by
            // 0.00001, so each half lasts about 1.1e-6 s rather than zero and still runs through
            // the tween.
            float halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var sequence = DOTween.Sequence();
            // Scaling to Vector3.up * yScale drives X and Z to 0 and stretches Y to 1.3, so the
            // card is edge-on when the callback swaps its face.
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));

            // Runs between the two halves, while the card has no visible width, so the face change
            // is not seen.
            sequence.AppendCallbackFix(() =>
            {
                cardView.SetActive(true);
                cardView.IsBackSide = false;
            });

            sequence.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return sequence;
        }

        public Sequence GetFlipBacksideSequence(bool isImmediatley = false)
        {
            float halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var sequence = DOTween.Sequence();
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));

            sequence.AppendCallbackFix(() =>
            {
                cardView.SetActive(true);
                cardView.IsBackSide = true;
            });

            sequence.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return sequence;
        }

        public Sequence GetFlipEmptySequence(bool isImmediatley = false)
        {
            float halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var sequence = DOTween.Sequence();
            sequence.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));

            sequence.AppendCallbackFix(() =>
            {
                // The empty flip only hides the view and leaves IsBackSide as it was.
                cardView.SetActive(false);
            });

            sequence.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return sequence;
        }

        public Sequence GetScaleUpSequence()
        {
            var sequence = DOTween.Sequence();
            // OnStart sets the scale just before the first update, so each play grows the card
            // from 0.7 to 1 with an OutBack overshoot.
            sequence.OnStart(() => cardView.transform.localScale = Vector3.one * 0.7f);
            sequence.Append(cardView.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
            return sequence;
        }

        public Sequence GetScaleDownSequence()
        {
            var sequence = DOTween.Sequence();
            // Starts at 1.7 and settles down to 1, the reverse of GetScaleUpSequence.
            sequence.OnStart(() => cardView.transform.localScale = Vector3.one * 1.7f);
            sequence.Append(cardView.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutCubic));
            return sequence;
        }

        [Button]
        void FilpFrontSide()
        {
            GetFlipFrontsideSequence().Play();
        }

        [Button]
        void FilpBackSide()
        {
            GetFlipBacksideSequence().Play();
        }

        [Button]
        void FilpEmpty()
        {
            GetFlipEmptySequence().Play();
        }

        [Button]
        void ScaleUp()
        {
            GetScaleUpSequence().Play();
        }

        [Button]
        void ScaleDown()
        {
            GetScaleDownSequence().Play();
        }
    }

    /// <summary>
    /// Interval staggers the cards inside each phase, and Delay is the gap before the card data is
    /// written.
    /// </summary>
    public static class CardAnimationEx
    {
        public static readonly float Interval = 0.015f;

        public static readonly float Delay = 0.01f;

        public struct CardViewData
        {
            public CardView CardView;
            public EvtaRel.Data.CardData CardData;
            public int Level;
        }

        /// <summary>
        /// Reuses an existing CardAnimation if there is one, and reassigns cardView on every call
        /// so the component always drives the view it was fetched for.
        /// </summary>
        public static CardAnimation GetCardAnimation(this CardView cardView)
        {
            var anim = cardView.GetOrAddComponent<CardAnimation>();
            anim.cardView = cardView;
            return anim;
        }

        /// <summary>
        /// With three cards, phase one starts flips at 0, 0.015 and 0.03 s, each 0.22 s long, and
        /// ends at 0.25 s. The data is set after a further 0.01 s. Phase three repeats the 0.25 s
        /// stagger for the cards with data, so the total is about 0.51 s.
        /// </summary>
        public static Sequence GetOrderedSequence(this List<CardViewData> list)
        {
            var sequence1 = DOTween.Sequence();
            for (int i = 0; i < list.Count; i++)
            {
                var cardViewData = list[i];
                var cardView = cardViewData.CardView;
                // A card without data gets the empty flip and ends up inactive, and the later
                // phases skip it.
                var s = cardViewData.CardData == null ? cardView.GetCardAnimation().GetFlipEmptySequence(false) : cardView.GetCardAnimation().GetFlipBacksideSequence(false);
                sequence1.Insert(i * Interval, s);
            }

            var sequence2 = DOTween.Sequence();
            // A dummy tween from 0 to 0 that only spends Delay seconds, so the callback after it
            // fires after the backside flips have finished.
            sequence2.Append(DOTween.To(() => 0f, v => { }, 0f, Delay));
            sequence2.AppendCallbackFix(() =>
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var cardViewData = list[i];
                    if (cardViewData.CardData != null)
                    {
                        var cardView = list[i].CardView;
                        // The data is written while the cards show their backs, so the new content
                        // appears only through the front flip that follows.
                        cardView.Set(list[i].CardData, list[i].Level, 0);
                    }
                }
            });

            var sequence3 = DOTween.Sequence();
            for (int i = 0; i < list.Count; i++)
            {
                var cardViewData = list[i];
                if (cardViewData.CardData != null)
                {
                    sequence3.Insert(i * Interval, list[i].CardView.GetCardAnimation().GetFlipFrontsideSequence(false));
                }
            }

            var sequence = DOTween.Sequence();
            sequence.Append(sequence1);
            sequence.Append(sequence2);
            sequence.Append(sequence3);
            return sequence;
        }
    }
}
