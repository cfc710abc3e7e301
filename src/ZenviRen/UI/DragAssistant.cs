/*
 * Turns the begin-drag, drag and end-drag callbacks on this object into three message types. Each
 * message carries the pointer event data and this object, and is dispatched under the object's
 * name.
 */
using Melvezo;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    /// <summary>
    /// Passes the drags on this object on as messages, filtered by the object's name.
    /// </summary>
    public class DragAssistant : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class BeginDragged : MessageBase
        {
            public PointerEventData Data;
        }

        public class Dragged : MessageBase
        {
            public PointerEventData Data;
        }

        public class EndDragged : MessageBase
        {
            public PointerEventData Data;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A new message is built for each callback, and the name is read at dispatch time, so
            // renaming the object changes the key.
            new BeginDragged { Data = eventData, GameObject = gameObject }.Dispatch(gameObject.name);
        }

        public void OnDrag(PointerEventData eventData)
        {
            new Dragged { Data = eventData, GameObject = gameObject }.Dispatch(gameObject.name);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            new EndDragged { Data = eventData, GameObject = gameObject }.Dispatch(gameObject.name);
        }
    }
}
