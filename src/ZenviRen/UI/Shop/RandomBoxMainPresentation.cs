using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// The screen that shows the cards of opened random boxes one after another (on the
    /// RandomBoxRoot object, with its RandomBoxComponent). Taps open and advance the cards, a
    /// swipe advances them; "open all" skips the rest and "exit" ends the screen once the last
    /// card is open. CardCounts holds how many of each card are still to be shown.
    /// </summary>
    public class RandomBoxMainPresentation : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private RandomBoxPresentationData data = new RandomBoxPresentationData();

        private RandomBoxComponent root;
        private RandomBoxPresentationBase presentation;
        private Action onComplete;
        private bool isDragging;

        public Dictionary<string, int> CardCounts { get; private set; } = new Dictionary<string, int>();

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Shows the cards; onComplete runs once the screen ends.
        /// </summary>
        public void Play(List<string> cardNames, Action onComplete)
        {
            this.onComplete = onComplete;
            root = gameObject.GetOrAddComponent<RandomBoxComponent>();
            CardCounts = cardNames.GroupBy(x => x).ToDictionary(x => x.Key, x => x.Count());

            root.ExitButton.SetActive(false);
            root.OpenAllButton.SetActive(cardNames.Count > 1);
            root.OpenAllButton.onClick.AddListener(Skip);
            root.ExitButton.onClick.AddListener(Finish);

            presentation = new RandomBoxPresentationTypeB(root, data);
            presentation.OnComplete = Finish;
            IsPlaying = true;
            presentation.Initialize(cardNames);
            presentation.PlayAppear();
        }

        /// <summary>
        /// The cards still closed are not shown.
        /// </summary>
        public void Skip()
        {
            if (!IsPlaying)
                return;
            presentation.OnSkip();
            Finish();
        }

        private void Finish()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            presentation.Clear();

            var callback = onComplete;
            onComplete = null;
            if (callback != null)
                callback();
        }

        private bool TakesInput
        {
            get { return IsPlaying && presentation.InputLockCount < 1 && presentation.IsClickable(); }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (TakesInput)
                presentation.OnDown();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isDragging && TakesInput)
                presentation.OnClickScreen();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!TakesInput)
                return;
            isDragging = true;
            presentation.StartPosition = eventData.pressPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isDragging && IsPlaying)
                presentation.OnDrag(eventData.pressPosition, eventData.position - eventData.pressPosition);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;
            isDragging = false;
            if (IsPlaying)
                presentation.OnDragRelease();
        }
    }
}
