/*
 * Extends the pointer assistant with drag and drop, dispatched as shared static messages under the
 * inherited filter. Beginning or continuing a drag disarms the click. Each drag message carries
 * the last known position and the step since it, and the drop reports where the pointer was
 * released. UI3DAssistant builds on this class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public partial class HandCardAssistant : MVUIAssistant, IBeginDragHandler, IDragHandler, IDropHandler
    {
        /// <summary>
        /// These message objects are static and reused for every dispatch by every instance.
        /// </summary>
        static HandCardAssistant()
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
            // The drag starts from the press position, so the first OnDrag delta covers the whole
            // move made before the drag threshold was crossed.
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
            dragMsg.Delta = eventData.position - mousePosition;
            // Storing the current position makes the next delta relative to this event.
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
