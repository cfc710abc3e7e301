/*
 * Shows a card illustration in a popup and animates it in and out. A ShowCall message or a
 * detail-layout Clicked message reaches Set, which fills the illustration and resets its layout;
 * if the popup is hidden, Set also starts the fade and character-scale animations. Dragging the
 * background moves the illustration, and releasing it eases the illustration back to the center. A
 * background click or the close button sets isShow to false and restarts the same two animations,
 * which then run in reverse. The animations are Chore coroutines created once in Awake, and each
 * one reads isShow, so isShow must be assigned before Reset and Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IllustPopup : MVUIPartBehaviour
{
    #region Messages

    public class ShowCall : MessageBase
    {
        public global::EvtaRel.Card Card;
    }

    public class Closed : MessageBase
    {
    }

    #endregion

    #region Fields

    /// <summary>
    /// Root group whose alpha, interactability and active state FadeChore drives.
    /// </summary>
    [SceneObject("./")]
    private CanvasGroup canvasGroup;

    [SceneObject("./CARD_Illust")]
    private CardViewIllustLayout illustView;

    /// <summary>
    /// Overlay controls whose alpha Update smooths each frame, hiding them while the user drags.
    /// </summary>
    [SceneObject("./OverlayGroup")]
    private CanvasGroup overlayGroup;

    [SceneObject("./ViewModeToggle")]
    private Toggle viewModeToggle;

    /// <summary>
    /// When assigned, CharacterScaleChore animates the character and fx from this layout's values
    /// to the illustration's own; when null, that chore does nothing.
    /// </summary>
    [Tooltip("일러스트 캐릭터을 스케일업하기위한 타겟, null이 아니면 사용한다."), SerializeField]
    private CardViewLayout targetView;

    /// <summary>
    /// Each chore wraps one coroutine method below; handlers call Reset and then Execute to restart
    /// an animation from its beginning.
    /// </summary>
    private Chore returnPositionChore;
    private Chore viewModeSwitchChore;
    private Chore fadeChore;
    private Chore characterScaleChore;
    /// <summary>
    /// Target visibility: FadeChore reads it when it starts, and CharacterScaleChore checks it on
    /// every frame.
    /// </summary>
    private bool isShow;
    private bool isDragging;
    private bool visibleOverlay;
    /// <summary>
    /// SmoothDamp velocity state; it must persist between frames for the smoothing to work.
    /// </summary>
    private float overlayFadeVelocity;

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        returnPositionChore = Chore.Create(ReturnPositionChore);
        viewModeSwitchChore = Chore.Create(ViewModeSwitchChore);
        fadeChore = Chore.Create(FadeChore);
        characterScaleChore = Chore.Create(CharacterScaleChore);

        // The popup starts hidden, transparent, non-interactive and at 0.85 scale, so the first
        // fade-in grows it from 0.85 to 1.
        visibleOverlay = true;
        viewModeToggle.isOn = false;

        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.SetActive(false);
        transform.localScale = new Vector3(0.85f, 0.85f, 1);
    }

    [UnityHandler]
    private void Update()
    {
        var current = overlayGroup.alpha;
        // The target is 0 while dragging or when the overlay is turned off, otherwise 1.
        var target = !visibleOverlay || isDragging ? 0 : 1;
        var next = Mathf.SmoothDamp(current, target, ref overlayFadeVelocity, 0.025f);

        // Writes stop once next matches target within Mathf.Approximately.
        if (!Mathf.Approximately(target, next))
        {
            overlayGroup.alpha = next;
        }
    }

    [Handler]
    private void Handler(ShowCall msg)
    {
        Set(msg.Card.CardData, msg.Card.CardDetailViewData);
    }

    [Handler]
    private void Handler(CardViewDetailLayout.Clicked msg)
    {
        // Looks up illustration view data by card name; if that lookup yields null, Set throws
        // ArgumentException.
        Set(msg.CardData, DB.CardDataRepository.FindCardIllustViewData(msg.CardData.name));
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistDown msg)
    {
        // 되돌아가는 중에 누르면 그 자리에 멈춤
        returnPositionChore.Cancel();
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistDrag msg)
    {
        // 이동
        isDragging = true;
        // The drag delta is added unscaled to the illustration's local position.
        illustView.transform.localPosition += (Vector3) msg.Delta;
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistUp msg)
    {
        // 제자리로 복귀
        isDragging = false;

        // Starts only when no return is running; a new press cancels a running return, so the
        // return always begins from where the drag ended.
        if (returnPositionChore.IsExecuting == false)
        {
            returnPositionChore.Execute();
        }
    }

    [Handler("Background", Local = true)]
    private void Handler_Background(MVUIMessage.AssistClick msg)
    {
        // 팝업을 닫기
        isShow = false;

        // Reset before Execute restarts the fade from the current alpha, so closing during a
        // fade-in reverses from the point reached.
        fadeChore.Reset();
        fadeChore.Execute();

        characterScaleChore.Reset();
        characterScaleChore.Execute();
    }

    [Handler("ViewModeToggle", Local = true)]
    private void Handler_ViewModeToggle(MVUIMessage.AssistClick msg)
    {
        // ViewModeSwitchChore reads the toggle's isOn one frame later, not here.
        viewModeSwitchChore.Reset();
        viewModeSwitchChore.Execute();
    }

    [Handler("CloseButton", Local = true)]
    private void Handler_CloseButton(MVUIMessage.AssistClick msg)
    {
        isShow = false;

        fadeChore.Reset();
        fadeChore.Execute();

        characterScaleChore.Reset();
        characterScaleChore.Execute();
    }

    private IEnumerator ReturnPositionChore()
    {
        var start = illustView.transform.localPosition;
        var time = TimeTracker.Create(0.25f);

        while (time.IsIntervalOver == false)
        {
            var rate = Easing.CubicOut(time.IntervalRate01);
            // Eases from wherever the drag left the illustration back to the local origin over
            // 0.25 s.
            illustView.transform.localPosition = Vector3.Lerp(start, Vector3.zero, rate);

            yield return WaitFor.Update();
        }
    }

    private IEnumerator ViewModeSwitchChore()
    {
        var rectTransform = (RectTransform) transform;
        var charRectTransform = (RectTransform) illustView.transform;

        // Waits one frame before reading the toggle state and the rect sizes.
        yield return WaitFor.Update();

        // Toggle off fits by height, on fits by width; for example, a popup 1080 tall and an
        // illustration 1350 tall give scale 0.8.
        var scale = viewModeToggle.isOn == false
                    ? rectTransform.rect.size.y / charRectTransform.rect.size.y
                    : rectTransform.rect.size.x / charRectTransform.rect.size.x;

        var start = charRectTransform.localScale;
        var end = new Vector3(scale, scale, 1);

        var time = TimeTracker.Create(0.25f);

        while (time.IsIntervalOver == false)
        {
            var rate = Easing.CubicOut(time.IntervalRate01);

            charRectTransform.localScale = Vector3.Lerp(start, end, rate);

            yield return WaitFor.Update();
        }
    }

    private IEnumerator FadeChore()
    {
        var start = canvasGroup.alpha;
        var end = isShow == false ? 0f : 1f;
        // Holds the scale to reach, 0.85 when hiding and 1 when showing; it is used as endScale
        // below.
        var startScale = isShow == false ? 0.85f : 1f;
        var originalScale = transform.localScale;
        var endScale =  new Vector3(startScale, startScale, 1);
        var alphaGap = Mathf.Abs(end - start);
        // Duration scales with the remaining alpha distance; closing from alpha 0.4 takes 0.25 ×
        // 0.4 = 0.1 s.
        var time = TimeTracker.Create(0.25f * alphaGap);

        // Interactability changes at once, so a closing popup stops taking input before it has
        // faded.
        canvasGroup.interactable = isShow;

        if (isShow)
        {
            // Activates the popup before the loop so the fade-in is visible from its first frame.
            canvasGroup.SetActive(true);
        }

        while (time.IsIntervalOver == false)
        {
            // Hiding uses CubicIn and showing uses CubicOut.
            var rate = isShow == false ? Easing.CubicIn(time.IntervalRate01) : Easing.CubicOut(time.IntervalRate01);
            canvasGroup.alpha = Mathf.Lerp(start, end, rate);
            transform.localScale = Vector3.Lerp(originalScale, endScale, rate);

            yield return WaitFor.Update();
        }

        if (isShow == false)
        {
            canvasGroup.SetActive(false);
        }

    }

    private IEnumerator CharacterScaleChore()
    {
        if (targetView != null)
        {
            // Both layouts must have a child named Character.
            var characterTransform = illustView.transform.FindChildByName<Transform>("Character");

            var illustCharacterOriginScale = illustView.transform.localScale;
            // The start point is the target layout character's world position; the end point is
            // the world x,y origin at the illustration character's own z.
            var plusOriginalPosition = targetView.transform.FindChildByName<Transform>("Character").position;
            var plusNewPosition = new Vector3(0, 0, characterTransform.position.z);

            var originalOffset = targetView.CharacterOffset;
            var newOffset = illustView.CharacterOffset;

            var originalScale = targetView.CharacterScale;
            var newScale = illustView.CharacterScale;

            // 원본 fx 트랜스폼 저장
            var originalFxPositions = new List<Vector3>();
            var originalFxOffsets = new List<Vector2>();
            var originalFxScales = new List<Vector2>();

            // Snapshots are indexed by illustView's fx indexes in the loop below, so the target
            // needs at least as many fx as the illustration.
            for (var i = 0; i < targetView.FxCount; i++)
            {
                originalFxPositions.Add(targetView.GetFx(i).transform.position);
                originalFxOffsets.Add(targetView.GetFx(i).Offset);
                originalFxScales.Add(targetView.GetFx(i).Scale);
            }

            // 새로운 fx 트랜스폼 저장
            var newFxPositions = new List<Vector3>();
            var newFxOffsets = new List<Vector2>();
            var newFxScales = new List<Vector2>();

            for (var i = 0; i < illustView.FxCount; i++)
            {
                // Each fx ends at the world x,y origin and keeps its own z, as the character does.
                newFxPositions.Add(new Vector3(0, 0, illustView.GetFx(i).transform.position.z));
                newFxOffsets.Add(illustView.GetFx(i).Offset);
                newFxScales.Add(illustView.GetFx(i).Scale);
            }

            var time = TimeTracker.Create(0.25f);

            while (time.IsIntervalOver == false)
            {
                var rate = Easing.CubicOut(time.IntervalRate01);

                // Showing moves from the target layout's values to the illustration's; hiding
                // reverses that and also returns the illustration's local scale to one.
                if (isShow)
                {
                    characterTransform.position = Vector3.Lerp(plusOriginalPosition, plusNewPosition, rate);

                    illustView.CharacterOffset = Vector2.Lerp(originalOffset, newOffset, rate);
                    illustView.CharacterScale = Vector2.Lerp(originalScale, newScale, rate);

                    for (var i = 0; i < illustView.FxCount; i++)
                    {
                        illustView.GetFx(i).transform.position = Vector3.Lerp(originalFxPositions[i], newFxPositions[i], rate);
                        illustView.GetFx(i).Offset = Vector2.Lerp(originalFxOffsets[i], newFxOffsets[i], rate);
                        illustView.GetFx(i).Scale = Vector2.Lerp(originalFxScales[i], newFxScales[i], rate);
                    }
                }
                else
                {
                    characterTransform.position = Vector3.Lerp(plusNewPosition, plusOriginalPosition, rate);

                    illustView.transform.localScale = Vector3.Lerp(illustCharacterOriginScale, Vector3.one, rate);

                    illustView.CharacterOffset = Vector2.Lerp(newOffset, originalOffset, rate);
                    illustView.CharacterScale = Vector2.Lerp(newScale, originalScale, rate);

                    for (var i = 0; i < illustView.FxCount; i++)
                    {
                        illustView.GetFx(i).transform.position = Vector3.Lerp(newFxPositions[i], originalFxPositions[i], rate);
                        illustView.GetFx(i).Offset = Vector2.Lerp(newFxOffsets[i], originalFxOffsets[i], rate);
                        illustView.GetFx(i).Scale = Vector2.Lerp(newFxScales[i], originalFxScales[i], rate);
                    }
                }

                yield return WaitFor.Update();
            }
        }
    }

    private void Set(CardData cardData, CardViewData viewData)
    {
        // Both arguments are required; either being null throws.
        if (cardData == null || viewData == null)
        {
            throw new ArgumentException();
        }

        illustView.Set(cardData);
        illustView.SetViewData(viewData);

        var rectTransform = (RectTransform) transform;
        var charRectTransform = (RectTransform) illustView.transform;

        // Fits by height, which matches the toggle being off as set below.
        var scale = rectTransform.rect.size.y / charRectTransform.rect.size.y;
        charRectTransform.localScale = new Vector3(scale, scale, 1);
        charRectTransform.localPosition = Vector3.zero;

        visibleOverlay = true;
        viewModeToggle.isOn = false;

        // Stops the return and view-mode animations so they cannot overwrite the scale and
        // position just set.
        returnPositionChore.Cancel();
        viewModeSwitchChore.Cancel();

        // The animations start only from hidden; a popup already shown just swaps its content.
        if (isShow == false)
        {
            isShow = true;

            fadeChore.Reset();
            fadeChore.Execute();

            characterScaleChore.Reset();
            characterScaleChore.Execute();
        }
    }

    #endregion
}
