/*
 * Replaces StandaloneInputModule.ProcessDrag so that the moment a press turns into a drag depends
 * on which axes the dragged object's ScrollRect can scroll. ShouldStartDrag uses an elliptical
 * threshold when both axes count, and per-axis thresholds when only one does. ProcessDrag uses
 * that test to send beginDrag once. While dragging, it cancels the press on a different object and
 * sends drag on each moving frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenviRen
{
    /// <summary>
    /// mv 전용 StandaloneInputModule.
    /// 
    /// 드래그 시작 판정을 ScrollRect의 스크롤 방향에 맞춰 가로/세로 임계값으로 한다.
    ///
    /// </summary>
    [AddComponentMenu("Event/MV Standalone Input Module")]
    public class MVStandaloneInputModule : StandaloneInputModule
    {
        /// <summary>
        /// Returns true when (x, y) is on or outside the ellipse centred at the origin with
        /// semi-axes a and b. Example: a=5, b=5, x=3, y=4 gives 9/25+16/25=1, which is true. A zero
        /// radius makes any nonzero offset on that axis divide to infinity and count as outside.
        /// </summary>
        static bool IsOutEllipse(float x, float y, float a, float b)
        {
            // x : position x
            // y : position y
            // a : radius a
            // b : radius b
            // (x ^ 2)/(a ^ 2) + (y ^ 2)/(b ^ 2)
            float result = ((x * x) / (a * a)) + ((y * y) / (b * b));
            return result >= 1f;
        }

        /// <summary>
        /// Pixel distances that a press must travel before a drag begins, one per axis. They are
        /// public so they can be set per module.
        /// </summary>
        public int PixelDragThresholdHorizontal = 5;
        public int PixelDragThresholdVertical = 5;

        bool ShouldStartDrag(GameObject dragObject, Vector2 pressPos, Vector2 currentPos, bool useDragThreshold)
        {
            // When the event does not use a drag threshold, the first movement starts the drag.
            if (!useDragThreshold)
                return true;

            // Both axes default to scrollable, so an object with no ScrollRect (or a null object)
            // gets the ellipse test.
            bool horizontalScrollable = true;
            bool verticalScrollable = true;
            if (dragObject != null)
            {
                // Only the ScrollRect returned by GetComponent is consulted. Having several only
                // logs an error, and execution continues.
                if (dragObject.GetComponents<ScrollRect>().Length > 1)
                    Debug.LogError("한 오브젝트에 여러개의 ScrollRect가 들어있는 경우는 고려하지 않았으니 수정하세요. by dev01");


                ScrollRect scrollRect = dragObject.GetComponent<ScrollRect>();
                if (scrollRect != null)
                {
                    horizontalScrollable = scrollRect.horizontal;
                    verticalScrollable = scrollRect.vertical;
                }
            }
            // The vector is press minus current, so its sign is reversed, but only squares and
            // absolute values of it are used.
            Vector2 dragVector = pressPos - currentPos;
            // Example with horizontal threshold 10 and vertical threshold 5, moving (6, 3): the
            // ellipse gives 0.36+0.36=0.72, so no drag yet. Horizontal-only fails since 6 < 10,
            // and vertical-only fails since 3 < 5.
            if (horizontalScrollable && verticalScrollable)
            {
                // 타원형의 Drag Area를 가름.
                if (IsOutEllipse(dragVector.x, dragVector.y, PixelDragThresholdHorizontal, PixelDragThresholdVertical))
                    return true;
            }
            else
            {
                // A ScrollRect with both horizontal and vertical off fails both checks, so a drag
                // never starts while the threshold is in use.
                if (horizontalScrollable && Mathf.Abs(dragVector.x) >= PixelDragThresholdHorizontal)
                    return true;
                if (verticalScrollable && Mathf.Abs(dragVector.y) >= PixelDragThresholdVertical)
                    return true;
            }
            return false;
        }

        // Process movement for touch
        protected override void ProcessDrag(PointerEventData pointerEvent)
        {
            var moving = pointerEvent.IsPointerMoving();
            // beginDrag is sent only while dragging is still false, and the flag is set right
            // after, so each press begins a drag at most once.
            if (moving && pointerEvent.pointerDrag != null && !pointerEvent.dragging && ShouldStartDrag(pointerEvent.pointerDrag, pointerEvent.pressPosition, pointerEvent.position, pointerEvent.useDragThreshold))
            {
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }

            if (pointerEvent.dragging)
            {
                if (moving && pointerEvent.pointerDrag != null)
                {
                    // When the drag target differs from the pressed object, the pressed object
                    // gets pointerUp and loses click eligibility, so releasing later will not
                    // click it.
                    if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
                    {
                        ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                        pointerEvent.eligibleForClick = false;
                        pointerEvent.pointerPress = null;
                        pointerEvent.rawPointerPress = null;
                    }
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
                }
            }
        }
    }
}
