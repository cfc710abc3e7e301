/*
 * Shows the selected deck's cards in a fixed set of child slots. The first InitDeckCardList fills
 * the slots directly. Each later one flips every slot to its back, swaps in the new cards while
 * they are hidden, then flips them face up again. The running animation is registered under this
 * component's hash code, so the next deck change can kill it before starting its own.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.UI.DeckEditor;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.UI.ArenaPreparation
{
    /// <summary>
    /// The slots are the DeckCardSlot children collected in Awake, in hierarchy order.
    /// </summary>
    public class DeckCardList : MVUIPartBehaviour
    {
        DeckCardSlot[] cardSlots;
        /// <summary>
        /// Stays true until the first deck is shown; that first display skips the flip animation.
        /// </summary>
        bool isFirst = true;

        protected override void Awake()
        {
            base.Awake();
            cardSlots = GetComponentsInChildren<DeckCardSlot>();
        }
        [Handler]
        void Handler(InitDeckCardList msg)
        {
            if (isFirst)
            {
                isFirst = false;
                for (int i = 0; i < cardSlots.Length; i++)
                {
                    DeckCardSlot slot = cardSlots[i];
                    // Slots and cards are paired by index, so CardInfos needs at least as many
                    // entries as there are slots.
                    CardInfo info = msg.CardInfos[i];
                    CardData cardData = CardDataRepository.GetCardData(info.CardName);
                    slot.SetCard(info, cardData);
                }
            }
            else
            {
                // Stops any flip still running from a previous deck change before building a new
                // one.
                ActiveTweenPool.Instance.Kill(GetHashCode());

                Sequence hideSequence = DOTween.Sequence();
                for (int i = 0; i < cardSlots.Length; i++)
                {
                    DeckCardSlot slot = cardSlots[i];
                    Sequence slotsequence = slot.GetFlipBacksideSequence(false);
                    // Slots start hiding 0.03 s apart, so with 8 slots the last one begins at 0.21
                    // s.
                    hideSequence.Insert(i * 0.03f, slotsequence);
                }

                Sequence backsideSequence = DOTween.Sequence();
                // The card data is swapped in a callback placed between the hide and show
                // sequences, so faces change only while backs are showing. The callback uses this
                // message's cards.
                backsideSequence.AppendCallbackFix(() =>
                {
                    for (int i = 0; i < cardSlots.Length; i++)
                    {
                        DeckCardSlot slot = cardSlots[i];
                        CardInfo info = msg.CardInfos[i];
                        CardData cardData = CardDataRepository.GetCardData(info.CardName);
                        slot.SetCard(info, cardData);
                    }
                });

                Sequence showSequence = DOTween.Sequence();
                for (int i = 0; i < cardSlots.Length; i++)
                {
                    DeckCardSlot slot = cardSlots[i];
                    Sequence slotsequence = slot.GetFlipFrontsideSequence(false);
                    // The reveal is staggered more slowly, at 0.1 s per slot.
                    showSequence.Insert(i * 0.1f, slotsequence);
                }

                Sequence deckSequence = DOTween.Sequence();
                deckSequence.Append(hideSequence);
                deckSequence.Append(backsideSequence);
                deckSequence.Append(showSequence);
                deckSequence.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), deckSequence);
            }
        }
        public class InitDeckCardList : MessageBase
        {
            public List<CardInfo> CardInfos;
        }
    }
}
