/*
 * Makes an object raise callbacks when it is clicked through its EventTrigger. Awake ensures that
 * a raycastable component exists and caches the trigger. AddListener appends one pointer-click
 * entry per call, and Clear removes all of them. SetTriggerActive enables or disables the trigger
 * component.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(EventTrigger))]
    public class BackgroundTrigger : UIBehaviour
    {
        private EventTrigger eventTrigger;

        protected override void Awake()
        {
            base.Awake();
            // When the object has no Graphic, a RaycastTarget component is added.
            if (GetComponent<UnityEngine.UI.Graphic>() == null)
                gameObject.AddComponent<RaycastTarget>();
            eventTrigger = GetComponent<EventTrigger>();
        }

        /// <summary>
        /// Each call adds a separate entry, so callbacks accumulate until Clear is called.
        /// </summary>
        public void AddListener(Action onClick)
        {
            // The trigger is looked up here as well, in case this runs before Awake has cached it.
            if (eventTrigger == null)
                eventTrigger = GetComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((data) =>
            {
                onClick.Invoke();
            });
            eventTrigger.triggers.Add(entry);
        }

        public void Clear()
        {
            if (eventTrigger == null)
                eventTrigger = GetComponent<EventTrigger>();

            eventTrigger.triggers.Clear();
        }

        public void SetTriggerActive(bool active)
        {
            // Unlike the other methods, this one relies on the component cached in Awake.
            eventTrigger.enabled = active;
        }
    }
}
