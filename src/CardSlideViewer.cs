/*
 * Runs an auto-rotating carousel of card layouts and mirrors the card on screen onto a separate
 * detail card. Initialize stores the card list, places the first layout at the rest position and
 * starts a repeating chore that calls Move every loopTime seconds. Move wraps the index and calls
 * SetCard. SetCard dequeues the front layout and slides it out while the next layout slides in,
 * then puts the outgoing layout at the back of the queue. Each move or reset registers its
 * sequence in ActiveTweenPool under this object's hash code and first kills the one stored there.
 */
using System.Collections;
using System.Collections.Generic;
using ZenviRen;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class CardSlideViewer : MVUIPartBehaviour
{
    #region Serialized Private Fields

    /// <summary>
    /// Local X of the rest position where the visible card settles.
    /// </summary>
    [SerializeField, FoldoutGroup("Card Animation")]
    private float endPossitionX;

    #endregion


    #region Private Fields

    [SceneObject("./CARD_Detail")]
    private CardView detailCard;
    private List<CardData> cardDataList;
    /// <summary>
    /// The front of the queue is the card on screen. The layouts cycle through the queue while the
    /// data in cardDataList advances through index.
    /// </summary>
    private Queue<CardViewLayout> cardQueue;
    private Chore cardChangeChore;
    /// <summary>
    /// Position in cardDataList of the card currently shown. Move keeps it within 0..Count-1.
    /// </summary>
    private int index;

    #endregion


    #region Properties

    /// <summary>
    /// The card the swipe viewer drags. Queue.Peek throws if the queue is empty.
    /// </summary>
    public Transform Target => cardQueue.Peek().transform;

    #endregion


    #region Serialized Private Fields

    [SerializeField, FoldoutGroup("Card Animation")]
    private float outPossitionX_Left = -400;
    [SerializeField, FoldoutGroup("Card Animation")]
    private float outPossitionX_Right = 1200;
    [SerializeField, FoldoutGroup("Card Animation")]
    private float duration = 0.4f;
    [SerializeField, FoldoutGroup("Card Animation")]
    private float delay = 0.25f;
    [SerializeField, FoldoutGroup("Card Animation")]
    private Ease outEase = Ease.InExpo;
    [SerializeField, FoldoutGroup("Card Animation")]
    private Ease inEase = Ease.OutBack;


    [SerializeField, FoldoutGroup("Text Animation")]
    private float textDelay = 0.2f;


    [SerializeField, FoldoutGroup("LoopTime")]
    private float loopTime = 5.0f;

    #endregion


    #region Methods

    protected override void Awake()
    {
        base.Awake();
        // Only CardViewLeaderLayout children fill the queue. SetCard peeks after dequeuing, so
        // rotating needs at least two of them.
        cardQueue = new Queue<CardViewLayout>(GetComponentsInChildren<CardViewLeaderLayout>());
        cardChangeChore = Chore.Create(CardChangeChore);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Stop();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Stop();
    }

    /// <summary>
    /// Precondition: cardDataList is non-empty, because element 0 is read with no check.
    /// </summary>
    public void Initialize(List<CardData> cardDataList)
    {
        this.cardDataList = cardDataList;

        index = 0;
        var first = cardDataList[index];
        var firstLayout = cardQueue.Peek();

        firstLayout.Set(first);
        firstLayout.transform.localPosition = firstLayout.transform.localPosition.OverrideX(endPossitionX);
        firstLayout.GetOrAddComponent<CanvasGroup>().alpha = 1.0f;

        detailCard.Set(first);

        Rotation();
    }

    /// <summary>
    /// Cancelling before executing restarts the countdown from zero, so a manual swipe delays the
    /// next automatic change by a full loopTime.
    /// </summary>
    public void Rotation()
    {
        cardChangeChore?.Cancel();
        cardChangeChore.Execute();
    }

    public void Stop()
    {
        cardChangeChore?.Cancel();
    }

    /// <summary>
    /// isLeft moves forward through the list, and the card leaves to the left while the new one
    /// enters from the right. With 3 cards, forward from index 2 wraps to 0 and backward from 0
    /// wraps to 2.
    /// </summary>
    public void Move(bool isLeft, float duration, Ease outEase, Ease inEase)
    {
        if (isLeft)
        {
            index++;
            if (index >= cardDataList.Count)
                index = 0;
            SetCard(cardDataList[index], outPossitionX_Left, outPossitionX_Right, duration, outEase, inEase);
        }
        else
        {
            index--;
            if (index < 0)
                index = cardDataList.Count - 1;
            SetCard(cardDataList[index], outPossitionX_Right, outPossitionX_Left, duration, outEase, inEase);
        }
    }

    /// <summary>
    /// Returns the front card to endPossitionX after a drag too short to count as a swipe, then
    /// restarts the rotation timer.
    /// </summary>
    public void ResetPos()
    {
        ActiveTweenPool.Instance.Kill(GetHashCode(), true);

        var cardLayout = cardQueue.Peek();

        var cardLayoutCanvas = cardLayout.GetOrAddComponent<CanvasGroup>();

        Sequence resetSequence = DOTween.Sequence();
        resetSequence.Append(cardLayout.transform.DOLocalMoveX(endPossitionX, duration).SetEase(inEase));

        Sequence seqFront = DOTween.Sequence();
        seqFront.Append(resetSequence);
        seqFront.Play();

        ActiveTweenPool.Instance.Add(GetHashCode(), seqFront);

        cardChangeChore?.Cancel();
        cardChangeChore.Execute();
    }

    #region Private Methods

    /// <summary>
    /// The outgoing card moves and fades over duration. The detail card fades out over textDelay,
    /// takes the new data in outTween's OnComplete while it is invisible, and fades back in during
    /// inTween.
    /// </summary>
    private void SetCard(CardData data, float outPos, float inPos, float duration, Ease outEase, Ease inEase)
    {
        ActiveTweenPool.Instance.Kill(GetHashCode(), true);
        var cardLayout = cardQueue.Dequeue();

        var cardCanvasGroup = detailCard.GetOrAddComponent<CanvasGroup>();
        var cardLayoutCanvas = cardLayout.GetOrAddComponent<CanvasGroup>();

        var outTween = DOTween.Sequence();
        outTween.Append(cardLayout.transform.DOLocalMoveX(outPos, duration).SetEase(outEase));
        outTween.Join(DOTween.To(() => cardLayoutCanvas.alpha, a => cardLayoutCanvas.alpha = a, 0.0f, duration).SetEase(outEase));

        outTween.Join(DOTween.To(() => cardCanvasGroup.alpha, a => cardCanvasGroup.alpha = a, 0.0f, textDelay).SetEase(outEase));


        var nextCard = cardQueue.Peek();
        var cardCanvasGroup2 = nextCard.GetOrAddComponent<CanvasGroup>();
        var inTween = DOTween.Sequence();
        // Done in OnStart so the incoming card jumps off-screen to inPos only when its tween
        // begins, not while the outgoing card is still visible.
        inTween.OnStart(() =>
        {
            nextCard.transform.localPosition = nextCard.transform.localPosition.OverrideX(inPos);
        });
        inTween.Append(nextCard.transform.DOLocalMoveX(endPossitionX, duration).SetEase(inEase));
        inTween.Join(DOTween.To(() => cardCanvasGroup2.alpha, a => cardCanvasGroup2.alpha = a, 1.0f, duration).SetEase(inEase));

        inTween.Join(DOTween.To(() => cardCanvasGroup.alpha, a => cardCanvasGroup.alpha = a, 1.0f, textDelay).SetEase(inEase));

        outTween.OnComplete(() =>
        {
            detailCard.Set(data);
        });

        Sequence seq = DOTween.Sequence();
        seq.Append(outTween);
        // Append returns seq itself, so the delay postpones the start of the whole combined
        // sequence.
        seq.Append(inTween).SetDelay(delay);
        seq.Play();

        // Runs immediately, before the tweens play, so the incoming card already has its new
        // content when OnStart moves it into view.
        nextCard.Set(data);
        // The outgoing layout goes to the back of the queue. With two layouts, they simply
        // alternate.
        cardQueue.Enqueue(cardLayout);

        ActiveTweenPool.Instance.Add(GetHashCode(), seq);
    }

    /// <summary>
    /// Loops forever. It ends only when the chore is cancelled through Stop, Rotation or ResetPos.
    /// </summary>
    private IEnumerator CardChangeChore()
    {
        while (true)
        {
            yield return WaitFor.Seconds(loopTime);
            Move(true, duration, outEase, inEase);
        }
    }
    #endregion

    #endregion
}
