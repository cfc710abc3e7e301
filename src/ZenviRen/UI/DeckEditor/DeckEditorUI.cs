/*
 * Drives drag-and-drop between a scrollable card binder and a deck container. Awake adds event
 * triggers that route pointer events from the binder viewport and both drop areas into shared
 * state: isDrag, isScroll, selectedSlot, selectedGroup and currentArea. A drag that begins on a
 * draggable slot shows a floating DragObject and lights the glow of the area it came from. Any
 * other binder drag is passed to the scroll rect instead. While a card is held, OnDrag keeps a
 * localized hint about the drop result up to date, drops dispatch AddToDeck or RemoveFromDeck
 * messages, and OnEndDrag fades both glows and restores the slot.
 */
namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.DeckEditor.DeckEditorSceneModule;
    using ZenviRen.Localization;
    using ZenviRen.Sound;
    using EvtaRel.Data;
    using DG.Tweening;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public partial class DeckEditorUI : MVUIPartBehaviour
    {
        [SceneObject("./DeckContainer")]
        private DeckContainer deckContainer;

        [SceneObject("./BinderContainer/ScrollRect")]
        private MVScrollRect binderScrollRect;

        [SceneObject("./BinderContainer/FocusAreaGlow")]
        private CanvasGroup binderAreaEffect;

        [SceneObject("./DeckContainer/FocusAreaGlow")]
        private CanvasGroup deckAreaEffect;

        [SceneObject("./DragObject")]
        private DragObject dragObject;

        [SceneObject("./SelectedCardView/DragDescriptionText")]
        private Text dragDescriptionText;

        /// <summary>
        /// Set true at the start of any drag from either area and false in OnEndDrag; pointer-enter
        /// glows and sounds react only while it is set and the drag object is shown.
        /// </summary>
        private bool isDrag;
        //스크롤인지 아닌지를 확인하기 위해서 사용했음.
        private bool isScroll;
        /// <summary>
        /// Slot whose card is being dragged; null when no card drag is active, which makes both
        /// drop handlers return early and OnEndDrag skip restoring a slot.
        /// </summary>
        private DeckEditorCardSlot selectedSlot;
        /// <summary>
        /// Last area handed to PlayAreaEffect, whatever its alpha, so after the pointer leaves the
        /// deck it can still equal deckAreaEffect; OnDrag compares it with deckAreaEffect to pick
        /// the hint text.
        /// </summary>
        private CanvasGroup currentArea;

        /// <summary>
        /// Parent canvas; OnDrag uses its planeDistance as the depth of the dragged card.
        /// </summary>
        private Canvas canvas;

        protected override void Awake()
        {
            base.Awake();
            canvas = GetComponentInParent<Canvas>();
            // Each setup calls AddComponent, so it must run once per instance or the callbacks
            // would be registered on a second EventTrigger.
            InitDeckEditorTrigger();
            InitDeckTrigger();
        }

        [Handler]
        private void Handler(ChangeBinder msg)
        {
            // Switching binder pages mid-drag drops the held card without sending any deck
            // message.
            DragCancel();
        }

        /// <summary>
        /// Hides the drag object, clears the selection and area state, then kills tweens registered
        /// under this component's hash; isDrag, isScroll and the slot's Dragable flag are left as
        /// they are.
        /// </summary>
        private void DragCancel()
        {
            dragObject.IsShow = false;
            selectedSlot = null;
            selectedGroup = null;
            currentArea = null;

            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
        }

        private void InitDeckEditorTrigger()
        {
            // The binder viewport takes begin, drag, end and drop, so both scroll gestures and
            // card pulls start here; the binder drag area only needs drop and hover events.
            EventTrigger trigger = binderViewport.AddComponent<EventTrigger>();

            SetEventTrigger(trigger, EventTriggerType.BeginDrag, OnBeginDrag_Binder);
            SetEventTrigger(trigger, EventTriggerType.EndDrag, OnEndDrag);
            SetEventTrigger(trigger, EventTriggerType.Drag, OnDrag);
            SetEventTrigger(trigger, EventTriggerType.Drop, OnDrop_Binder);

            EventTrigger dragAreaTrigger = binderDragArea.AddComponent<EventTrigger>();

            SetEventTrigger(dragAreaTrigger, EventTriggerType.Drop, OnDrop_Binder);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.PointerEnter, OnPointerEnter_Binder);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.PointerExit, OnPointerExit_Binder);
        }

        private void InitDeckTrigger()
        {
            // The deck drag area is both a drag source and a drop target, so it gets the full set
            // of handlers.
            EventTrigger dragAreaTrigger = deckDragArea.AddComponent<EventTrigger>();

            SetEventTrigger(dragAreaTrigger, EventTriggerType.BeginDrag, OnBeginDrag_Deck);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.EndDrag, OnEndDrag);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.Drag, OnDrag);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.Drop, OnDrop_Deck);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.PointerEnter, OnPointerEnter_Deck);
            SetEventTrigger(dragAreaTrigger, EventTriggerType.PointerExit, OnPointerExit_Deck);
        }

        private void SetEventTrigger(EventTrigger trigger, EventTriggerType eventID, System.Action<PointerEventData> callBack)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = eventID;

            // EventTrigger passes BaseEventData, so the lambda casts it to PointerEventData before
            // calling the typed handler.
            entry.callback.AddListener((data) => { callBack((PointerEventData)data); });

            trigger.triggers.Add(entry);
        }

        private void OnBeginDrag_Binder(PointerEventData data)
        {
            isDrag = true;
            //드래그 각도를 구해서 세로 방향(45~135도)일 때만 카드 드래그가 가능하도록 함.
            Vector3 direction = data.position - data.pressPosition;
            // Atan2 returns radians in -π..π, so the absolute degree is 0..180 for both upward and
            // downward drags: from (100,100) to (110,160) gives about 80.5° and counts as
            // vertical, while to (160,90) gives about 9.5° and falls back to scrolling.
            float angle = Mathf.Atan2(direction.y, direction.x);
            float degree = angle / Mathf.PI * 180f;

            float absDregree = Mathf.Abs(degree);

            bool verticalDrag = 45f < absDregree && absDregree < 135f;

            // A card pull also needs the selected object to lie under a ScrollRect and inside a
            // draggable slot; every other case scrolls the binder and plays the page sound.
            if (data.selectedObject && data.selectedObject.GetComponentInParent<ScrollRect>())
            {
                DeckEditorCardSlot slot = data.selectedObject.GetComponentInParent<DeckEditorCardSlot>();

                if (slot && slot.Dragable && verticalDrag != false)
                {
                    data.selectedObject = slot.gameObject;
                    this.selectedGroup = binderDragArea;
                    isScroll = false;
                    selectedSlot = slot;
                    // Clearing Dragable locks the slot until a deck drop or OnEndDrag sets it
                    // back.
                    selectedSlot.Dragable = false;

                    CardData cardData = selectedSlot.CardData;
                    int level = selectedSlot.Level;
                    Vector3 dir = selectedSlot.transform.TransformDirection(selectedSlot.transform.position);

                    dragObject.ShowSelectedObject(cardData, level, dir);

                    PlayAreaEffect(binderAreaEffect, 1.0f);
                }
                else
                {
                    isScroll = true;
                    // Begin, drag and end are passed on by hand so the scroll rect follows this
                    // gesture; OnDrag passes drags on only while isScroll is set.
                    binderScrollRect.OnBeginDrag(data);
                    SoundModule.PlaySoundGroup("UI_Page_TurnOver");
                }
            }
            else
            {
                isScroll = true;
                binderScrollRect.OnBeginDrag(data);
                SoundModule.PlaySoundGroup("UI_Page_TurnOver");
            }
        }

        private void OnBeginDrag_Deck(PointerEventData data)
        {
            // isDrag is set even when nothing is selected, so the hover handlers also check
            // dragObject.IsShow.
            isDrag = true;
            if (data.selectedObject == null)
            {
                return;
            }

            DeckEditorCardSlot slot = data.selectedObject.GetComponentInParent<DeckEditorCardSlot>();
            // Deck pulls also need the container's own Dragable flag; on this side there is no
            // scroll fallback.
            if (slot && slot.Dragable && deckContainer.Dragable)
            {
                data.selectedObject = slot.gameObject;
                selectedGroup = deckDragArea;
                selectedSlot = slot;
                selectedSlot.Dragable = false;

                CardData cardData = selectedSlot.CardData;
                int level = selectedSlot.Level;
                Vector3 dir = selectedSlot.transform.TransformDirection(selectedSlot.transform.position);

                dragObject.ShowSelectedObject(cardData, level, dir);

                PlayAreaEffect(deckAreaEffect, 1.0f);

                // Dispatches DragBinderCard with IsDrag true; OnPointerExit_Deck and OnEndDrag
                // send it with false.
                DragBinderCard showThings = new DragBinderCard();
                showThings.IsDrag = true;
                showThings.Dispatch();
            }
        }

        private void OnDrag(PointerEventData data)
        {
            // Card drags need a visible drag object; otherwise the drag is only passed on if a
            // scroll is active, and a drag begun on an empty deck area does nothing.
            if (data.selectedObject && dragObject.IsShow)
            {
                // The card follows the mouse position converted by the main camera, then its z is
                // pinned to the canvas plane distance so it sits at the canvas depth.
                dragObject.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                dragObject.transform.position = dragObject.transform.position.OverrideZ(canvas.planeDistance);

                // With nothing under the pointer the hint is cleared and the hover preview is left
                // unchanged.
                if (data.pointerEnter == null)
                {
                    dragDescriptionText.CheckDefaultFont().text = string.Empty;
                    return;
                }

                // The hint depends on the card's source and on whether currentArea is the deck. A
                // deck card over itself reads return, over another card reads swap and shows a
                // preview, over an empty slot reads add, and outside the deck reads remove. A
                // binder card over a filled slot reads change and shows a preview.
                switch (selectedSlot.Type)
                {
                    case DeckEditorCardSlot.SlotType.Deck:
                        if (currentArea == deckAreaEffect)
                        {
                            DeckEditorCardSlot targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
                            if (targetSlot != null)
                            {
                                if (targetSlot.State == DeckEditorCardSlot.SlotState.Card)
                                {
                                    if (targetSlot.CardData == selectedSlot.CardData)
                                    {
                                        dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/RetunToDeck");
                                        dragObject.HideHoveredCard();
                                    }
                                    else
                                    {
                                        dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/SwapToSlot");
                                        dragObject.ShowHoveredCard(targetSlot.CardData, targetSlot.Level);
                                    }
                                }
                                else
                                {
                                    dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/AddToSelectedSlot");
                                    dragObject.HideHoveredCard();
                                }
                            }
                            else
                            {
                                dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/RetunToDeck");
                                dragObject.HideHoveredCard();
                            }
                        }
                        else
                        {
                            dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/RemoveFromDeck");
                            dragObject.HideHoveredCard();
                        }
                        break;
                    case DeckEditorCardSlot.SlotType.Binder:

                        if (currentArea == deckAreaEffect)
                        {
                            DeckEditorCardSlot targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
                            if (targetSlot != null)
                            {
                                if (targetSlot.State == DeckEditorCardSlot.SlotState.Card)
                                {
                                    dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/ChangeCardInDeck");
                                    dragObject.ShowHoveredCard(targetSlot.CardData, targetSlot.Level);
                                }
                                else
                                {
                                    dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/AddToSelectedSlot");
                                    dragObject.HideHoveredCard();
                                }
                            }
                            else
                            {
                                // Off any slot, a deck count of exactly 12 selects the
                                // return-to-binder text; any other count offers an empty slot.
                                if (deckContainer.GetDeckCardListCount() == 12)
                                {
                                    dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/RetunToBinder");
                                }
                                else
                                {
                                    dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/AddToEmptySlot");
                                }

                                dragObject.HideHoveredCard();
                            }
                        }
                        else
                        {
                            dragDescriptionText.SetTextTranslator("Text/Deckeditor/Drag/RetunToBinder");
                        }

                        break;

                    default:
                        dragDescriptionText.CheckDefaultFont().text = string.Empty;
                        break;
                }
            }
            else if (isScroll)
            {
                binderScrollRect.OnDrag(data);
            }
        }

        /// <summary>
        /// Only a card taken from the deck is acted on here; a binder card dropped back on the
        /// binder falls through, and OnEndDrag restores it.
        /// </summary>
        private void OnDrop_Binder(PointerEventData data)
        {
            if (selectedSlot == null)
            {
                return;
            }

            if (selectedGroup == deckDragArea)
            {
                selectedGroup = null;
                selectedSlot.Dragable = false;

                DeckEditorMessage.RemoveFromDeck message = new DeckEditorMessage.RemoveFromDeck();
                message.CardIndex = selectedSlot.CardIndex;
                // Sends the card's index for removal, plays the eject sound and clears the drag;
                // selectedSlot is then null, so OnEndDrag skips the scale-up.
                message.Dispatch();

                SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Eject");

                DragCancel();
            }
        }

        /// <summary>
        /// Any held card dropped on the deck, from either side, becomes an AddToDeck request.
        /// </summary>
        private void OnDrop_Deck(PointerEventData data)
        {
            if (selectedSlot == null)
            {
                return;
            }

            selectedGroup = null;
            selectedSlot.Dragable = true;

            DeckEditorCardSlot targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
            // -1 marks a drop that landed on the deck area but not on a slot.
            int targetSlotIndex = targetSlot != null ? targetSlot.SlotIndex : -1;

            DeckEditorMessage.AddToDeck message = new DeckEditorMessage.AddToDeck();
            message.SlotIndex = targetSlotIndex;
            message.CardIndex = selectedSlot.CardIndex;
            message.Dispatch();

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");

            DragCancel();
        }

        /// <summary>
        /// Runs for drags from both areas, card or scroll, so it resets both flags, passes the end
        /// to the scroll rect and fades both glows to zero.
        /// </summary>
        private void OnEndDrag(PointerEventData data)
        {
            isDrag = false;
            isScroll = false;
            binderScrollRect.OnEndDrag(data);

            PlayAreaEffect(binderAreaEffect, 0.0f);
            PlayAreaEffect(deckAreaEffect, 0.0f);

            dragDescriptionText.CheckDefaultFont().text = string.Empty;

            DragBinderCard showThings = new DragBinderCard();
            showThings.IsDrag = false;
            showThings.Dispatch();

            if (selectedSlot != null)
            {
                // The slot's scale-up lasts 30% of the time HideSelectedObject returns; for
                // example, 0.5 gives 0.15.
                float time = dragObject.HideSelectedObject();

                selectedSlot.Dragable = true;
                selectedSlot.PlayCardScaleUp(time * 0.3f);
                selectedSlot = null;
            }
        }

        private void OnPointerEnter_Binder(PointerEventData data)
        {
            if (isDrag && dragObject.IsShow)
            {
                PlayAreaEffect(binderAreaEffect, 1.0f);
                SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
            }
        }

        private void OnPointerEnter_Deck(PointerEventData data)
        {
            if (isDrag && dragObject.IsShow)
            {
                PlayAreaEffect(deckAreaEffect, 1.0f);

                // Entering the deck while a card is held sends DragBinderCard with IsDrag true
                // again, matching the false sent on exit.
                DragBinderCard showThings = new DragBinderCard();
                showThings.IsDrag = true;
                showThings.Dispatch();

                SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
            }
        }

        private void OnPointerExit_Binder(PointerEventData data)
        {
            // Exits fade the glow even when no drag is active.
            PlayAreaEffect(binderAreaEffect, 0.0f);
        }

        private void OnPointerExit_Deck(PointerEventData data)
        {
            PlayAreaEffect(deckAreaEffect, 0.0f);


            DragBinderCard showThings = new DragBinderCard();
            showThings.IsDrag = false;
            showThings.Dispatch();
        }

        /// <summary>
        /// Kills the area's running tween, then starts a 0.2 s OutBack fade to the target alpha,
        /// stored under the area's hash so the next call on that area can stop it.
        /// </summary>
        private void PlayAreaEffect(CanvasGroup area, float alpha)
        {
            currentArea = area;

            ActiveTweenPool.Instance.Kill(area.GetHashCode(), false);

            Sequence sq = DOTween.Sequence();
            sq.Join(DOTween.To(() => { return area.alpha; }, (x) => { area.alpha = x; }, alpha, 0.2f).SetEase(Ease.OutBack));
            sq.Play();


            ActiveTweenPool.Instance.Add(area.GetHashCode(), sq);
        }

        /// <summary>
        /// Message whose IsDrag flag is sent on deck drag start, deck enter, deck exit and drag
        /// end.
        /// </summary>
        public class DragBinderCard : MessageBase
        {
            public bool IsDrag;
        }
    }
}
