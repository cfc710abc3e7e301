/*
 * Lets the user drag the card shown by a CardSlideViewer on the same object sideways and decides,
 * on release, whether the drag was a swipe. Begin-drag pauses the rotation and records start
 * positions. Drag offsets the card by the pointer movement converted to canvas units. End-drag
 * either moves to the next or previous card or animates the card back.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;
using DG.Tweening;
using ZenviRen;

public class CardSwipeViewer : MVUIPartBehaviour
{
    [SceneObject("./")]
    private EventTrigger eventTrigger = null;

    [SceneObject("./")]
    private CardSlideViewer cardSlideViewer = null;

    private RectTransform canvasRectTF;
    private Transform target;
    Vector3 targetStartPos;
    private Vector3 mousePos;

    #region Serialized Private Fields

    [SerializeField]
    private float delay = 0.2f;

    [SerializeField]
    private Ease outEase = Ease.InCubic;

    [SerializeField]
    private Ease inEase = Ease.OutCubic;

    [SerializeField]
    private float validSwipeRange = 5.0f;

    #endregion

    protected override void Awake()
    {
        base.Awake();
        SetEventTrigger(eventTrigger, EventTriggerType.BeginDrag, OnBeginDrag);
        SetEventTrigger(eventTrigger, EventTriggerType.Drag, OnDrag);
        SetEventTrigger(eventTrigger, EventTriggerType.EndDrag, OnEndDrag);

        // Its rect size is used to convert screen pixels into canvas units.
        canvasRectTF = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
    }

    private void SetEventTrigger(EventTrigger trigger, EventTriggerType eventID, Action<PointerEventData> callBack)
    {
        EventTrigger.Entry eventTriggerEntry = new EventTrigger.Entry();
        eventTriggerEntry.eventID = eventID;
        eventTriggerEntry.callback.AddListener((data) => { callBack((PointerEventData)data); });
        trigger.triggers.Add(eventTriggerEntry);
    }

    private void OnBeginDrag(PointerEventData eventData)
    {
        target = cardSlideViewer.Target;
        targetStartPos = target.localPosition;
        // Screen pixels are scaled by canvas size over camera pixel size. For example, with a
        // 1080-unit-wide canvas on a 2160-pixel screen, a press at x=1000 becomes 500. The press
        // position anchors the delta for the whole drag.
        mousePos = new Vector3(eventData.pressPosition.x * canvasRectTF.rect.width / Camera.main.pixelWidth, eventData.pressPosition.y * canvasRectTF.rect.height / Camera.main.pixelHeight, 0);
        cardSlideViewer.Stop();
    }

    private void OnDrag(PointerEventData eventData)
    {
        Vector3 screenMoveVector = new Vector3(eventData.position.x * canvasRectTF.rect.width / Camera.main.pixelWidth, eventData.position.y * canvasRectTF.rect.height / Camera.main.pixelHeight, 0) - mousePos;
        target.localPosition = target.localPosition.OverrideX(targetStartPos.x + screenMoveVector.x);
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        float distance = target.localPosition.x - targetStartPos.x;
        // Drags shorter than validSwipeRange spring back. With the default of 5, a drag of +3
        // resets and one of -8 advances. A drag to the right goes to the previous card.
        if (Mathf.Abs(distance) >= validSwipeRange)
        {
            if (distance > 0)
                cardSlideViewer.Move(false, delay, outEase, inEase);
            else
                cardSlideViewer.Move(true, delay, outEase, inEase);
            // Restarts the rotation timer that OnBeginDrag stopped.
            cardSlideViewer.Rotation();
        }
        else
            cardSlideViewer.ResetPos();

        target = null;
    }
}
