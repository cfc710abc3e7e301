/*
 * Drag events on this chat ScrollRect are handled by the normal ScrollRect behaviour, and each
 * drag phase is also written to the Unity log: initialize, begin, drag and end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace ZenviRen.UI.Guild
{
    public class ChatScrollRect : ScrollRect
    {
        /// <summary>
        /// 채팅창 Drag 대상을 ScrollRect로 쓰기위해 Override
        /// </summary>
        public override void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // The base call comes first so the standard ScrollRect scrolling still happens. The
            // log line only traces which phase ran.
            base.OnInitializePotentialDrag(eventData);
            Debug.Log("ChatScrollRect OnInitializePotentialDrag");
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            Debug.Log("ChatScrollRect OnBeginDrag");
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            Debug.Log("ChatScrollRect OnDrag");
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            Debug.Log("ChatScrollRect OnEndDrag");
        }
    }
}
