/*
 * Shows the cards of a bought shop item as a row of flipping card images. A BuyDeckItemCall
 * message opens the popup, fills the title and sub text, and resolves each pack entry to card
 * data. A coroutine then animates the card slots in three staggered passes: hide or show backs,
 * bind data, then turn faces up. Every flip is a DOTween sequence registered in ActiveTweenPool
 * under the card view's hash code, so a new flip on the same card first kills the one still
 * running. Slots are paired with cards by index, in the order the child CardViewImage components
 * were found.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    public class DeckItemCardListPopup : BasePopup
    {
        /// <summary>
        /// Used only to read the current deck count for the sub text's format argument.
        /// </summary>
        [Injection]
        private DeckModule deckModule;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./Root/ConfirmButton")]
        private Button confirmButton;
        [SceneObject("./DeckCardList")]
        private Transform cardListRoot;
        [SceneObject("./TitleText")]
        private Text titleText;
        [SceneObject("./SubText")]
        private Text subText;

        /// <summary>
        /// Card slots under cardListRoot, fixed at Awake; slot i always shows card i of the
        /// incoming list.
        /// </summary>
        private List<CardViewImage> deckCardList;
        /// <summary>
        /// Full length of one flip; each half (collapse and expand) takes half of it, 0.125 s at
        /// the default.
        /// </summary>
        private float duration = 0.25f;
        /// <summary>
        /// Target scale is Vector3.up * yScale, i.e. (0, 1.1, 0): the card narrows to zero width
        /// while stretching slightly taller, which reads as a turn about its vertical axis.
        /// </summary>
        private float yScale = 1.1f;
        private Ease openEase = Ease.OutSine;
        private Ease reverseEase = Ease.InSine;
        /// <summary>
        /// Stagger between consecutive cards in every pass of SetDeck.
        /// </summary>
        private float interval = 0.05f;
        /// <summary>
        /// Pause between passes of SetDeck.
        /// </summary>
        private float wait = 0.2f;

        protected override void Awake()
        {
            base.Awake();
            // Background tap and the confirm button both close the popup, each with its own UI
            // sound added as a second listener.
            bgTrigger.AddListener(Close);
            confirmButton.onClick.AddListener(Close);
            bgTrigger.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, bgTrigger));
            confirmButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, confirmButton));
            // Collected once here so Start and every later message reuse the same slot list.
            deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());
        }

        protected override void Start()
        {
            base.Start();
            foreach (var item in deckCardList)
            {
                // Slots and the popup start hidden until a purchase message arrives.
                item.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        [Handler]
        public void OnHandle(ShopMessage.BuyDeckItemCall msg)
        {
            Open();

            string titleKey;
            // Supply packs use a different localized title; both keys take the item's display name
            // as argument.
            if (msg.IsSupplyPack)
            {
                titleKey = "Text/DuelResultScene/DeckItemPopup/Title/IsSupplyPack";
            }
            else
            {
                titleKey = "Text/ShopScene/Root/PopupCanvas/DeckItemPopup/Root/TitleText/456F8780";
            }
            titleText.SetTextTranslator(titleKey, msg.DisplayName);

            var deckCount = deckModule.GetDeckCount();
            // The sub text, formatted with the deck count, is only visible when the purchase adds
            // a deck.
            subText.gameObject.SetActive(msg.IsAddDeck);
            subText.GetComponent<TextTranslator>().SetStringFormatArgs(deckCount);
            subText.GetComponent<TextTranslator>().ApplyTranslate();

            var cards = new List<CardData>();
            foreach (var packEntry in msg.CardPack)
            {
                var card = ZenviRen.Data.DB.CardDataRepository.GetCardData(packEntry);
                cards.Add(card);
            }
            foreach (var item in deckCardList)
            {
                item.SetActive(false);
            }
            Chore.Execute(SetDeck(cards));
        }

        /// <summary>
        /// Pass one hides slots whose card data is null and shows the back of the rest; pass two
        /// binds data; pass three turns faces up, deferring cards whose images are still loading.
        /// With 5 slots, pass one takes 5 × 0.05 s, then 0.2 s passes before data is bound.
        /// </summary>
        private IEnumerator SetDeck(List<CardData> cardDataList)
        {
            bool isPlaying = false;

            for (int i = 0; i < deckCardList.Count; i++)
            {
                isPlaying = cardDataList[i] == null ? PlayCardRemove(deckCardList[i]) : PlayCardReverse(deckCardList[i]);
                // Both flip methods return true, so this wait runs after every slot.
                if (isPlaying)
                { yield return WaitFor.Seconds(interval); }
            }
            yield return WaitFor.Seconds(wait);

            for (int i = 0; i < deckCardList.Count; ++i)
            {
                if (deckCardList[i] ==  null || cardDataList[i] == null)
                { continue; }
                // Data is bound only after the back-side flips have begun, so the new face is set
                // while the card still shows its back.
                deckCardList[i].Set(cardDataList[i]);
            }
            Queue <CardViewImage> loadingQueue = new Queue<CardViewImage>();

            for (int i = 0; i < deckCardList.Count; i++)
            {
                // A loading card is queued and skips the stagger wait, so the ready cards open
                // back to back without gaps for it.
                if (deckCardList[i] == null) { continue; }
                else if (deckCardList[i].IsLoading)
                {
                    loadingQueue.Enqueue(deckCardList[i]);
                    continue;
                }
                else
                {
                    PlayCardOpen(deckCardList[i]);
                }
                yield return WaitFor.Seconds(interval);
            }
            yield return WaitFor.Seconds(wait);

            // Queued cards are opened in their original order, each polled once per frame until
            // its image has loaded.
            while (loadingQueue.Count > 0)
            {
                CardViewImage cardView = loadingQueue.Dequeue();
                if (cardView == null) { continue; }
                while(cardView.IsLoading == true)
                {
                    yield return null;
                }
                PlayCardOpen(cardView);
                yield return WaitFor.Seconds(interval);
            }
        }

        private bool PlayCardRemove(CardViewImage cardView)
        {
            // Killing any running flip for this card first stops two sequences from fighting over
            // its scale.
            ActiveTweenPool.Instance.Kill(cardView.GetHashCode());

            Sequence seq = DOTween.Sequence();

            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));

            // The swap runs at zero width, between the two halves, so the change is never seen.
            seq.AppendCallbackFix(() => { cardView.SetActive(false); });

            seq.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));

            seq.Play();
            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), seq);

            return true;
        }

        private bool PlayCardReverse(CardViewImage cardView)
        {
            ActiveTweenPool.Instance.Kill(cardView.GetHashCode());

            Sequence seq = DOTween.Sequence();

            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));

            seq.AppendCallbackFix(() => 
            {
                cardView.SetActive(true);
                // The card is made visible already showing its back; its face is revealed later by
                // PlayCardOpen.
                cardView.IsBackSide = true;
            });

            seq.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));

            seq.Play();
            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), seq);

            return true;
        }
        private bool PlayCardOpen(CardViewImage cardView)
        {
            // Queued entries can be destroyed Unity objects; returning false skips them.
            if(cardView == null)
            {
                return false;
            }
            ActiveTweenPool.Instance.Kill(cardView.GetHashCode());

            Sequence seq = DOTween.Sequence();

            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, duration * 0.5f).SetEase(openEase));

            seq.AppendCallbackFix(() => 
            {
                // Only the side changes here; the card is already active from PlayCardReverse.
                cardView.IsBackSide = false;
            });

            seq.Append(cardView.transform.DOScale(Vector3.one, duration * 0.5f).SetEase(reverseEase));

            seq.Play();
            ActiveTweenPool.Instance.Add(cardView.GetHashCode(), seq);

            return true;
        }
    }
}
