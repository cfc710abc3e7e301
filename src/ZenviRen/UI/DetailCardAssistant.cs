/*
 * Adds drag and drop to the pointer messages of MVUIAssistant. Begin-drag, drag and drop events
 * become shared static messages, dispatched under the same filter. Any drag cancels the pending
 * press, so releasing afterwards raises no click. Each drag step reports the previous pointer
 * position and the movement since then.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public partial class DetailCardAssistant : MVUIAssistant, IBeginDragHandler, IDragHandler, IDropHandler
    {
        /// <summary>
        /// Creates this class's own drag message instances once, and every instance shares them.
        /// </summary>
        static DetailCardAssistant()
        {
            beginDragMsg = new MVUIMessage.AssistBeginDrag();
            dragMsg = new MVUIMessage.AssistDrag();
            dropMsg = new MVUIMessage.AssistDrop();
        }

        #region IBeginDragHandler
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            pressed = false;
            beginDragMsg.Origin = eventData.pressPosition;
            mousePosition = eventData.pressPosition;
            Dispatch(beginDragMsg);
        }
        #endregion

        #region IDragHandler
        public void OnDrag(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            pressed = false;
            dragMsg.Origin = mousePosition;
            // Delta is measured from the previous event, not from the press. Moving from (100,50)
            // to (110,45) gives Delta (10,-5) with Origin (100,50).
            dragMsg.Delta = eventData.position - mousePosition;
            mousePosition = eventData.position;
            Dispatch(dragMsg);
        }
        #endregion

        #region IDropHandler
        public void OnDrop(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            dropMsg.Position = eventData.position;
            Dispatch(dropMsg);
        }
        #endregion
    }
}
