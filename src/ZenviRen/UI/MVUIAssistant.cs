/*
 * Turns Unity pointer events on a UI or 3D object into named messages sent through a Dispatcher.
 * Awake resolves, in order, the optional Button, the object reported in messages, the nearest
 * ancestor dispatcher holder, the filter string and the dispatcher. Each pointer callback checks
 * IsActive, updates the pressed flag and dispatches one shared static message. Legacy mode builds
 * the filter from every ancestor name and uses the global dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [AddComponentMenu("")]
    public partial class MVUIAssistant : MonoBehaviour,
                                         IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        static MVUIAssistant()
        {
            clickedMsg = new MVUIMessage.AssistClick();
            enterMsg = new MVUIMessage.AssistEnter();
            exitMsg = new MVUIMessage.AssistExit();
            downMsg = new MVUIMessage.AssistDown();
            upMsg = new MVUIMessage.AssistUp();
        }

        #region Initialization
        void Awake()
        {
            // Order matters here: both the filter and the dispatcher read localReceiver, so
            // FindLocalReceiver must run before them.
            PrepareAuxComps();
            gameObj = GetGameObject();
            localReceiver = FindLocalReceiver();
            messageFilter = BuildMessageFilter();
            dispatcher = FindDispatcher();
        }

        protected virtual string BuildMessageFilter()
        {
            if (UseLegacyMode) // Old version
                return BuildLegacyMessageFilter();

            StringBuilder strBld = new StringBuilder();
            // The base name is the explicit event name when one is set, otherwise the object's own
            // name.
            strBld.Append(!eventName.IsNullOrEmpty() ? eventName : gameObject.name);

            if (UseHierarchyPrefix)
            {
                Transform backward = localReceiver == null ? null : localReceiver.transform;
                Transform forward = transform;

                while (true)
                {
                    // Each pass resumes from the prefix just found, so nested UIEventPrefix
                    // components are applied nearest first. The search is bounded by the
                    // receiver's transform, or by null when there is no receiver.
                    UIEventPrefix prefix = forward.FindUpward<UIEventPrefix>(backward);

                    if (prefix == null)
                        break;

                    strBld.InsertHierarchyPrefix(prefix.Prefix);
                    forward = prefix.transform;
                }
            }

            return strBld.ToString();
        }

        protected virtual GameObject GetGameObject()
        {
            return gameObject;
        }
        #endregion

        #region MonoBehaviosr methods
        void Start()
        {
        }
        #endregion

        #region IPointerDownHanlder methods
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            // Arms the click; OnPointerUp raises a click only while this is still true.
            pressed = true;
            Dispatch(downMsg);
        }
        #endregion

        #region IPointerUpHandler methods
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            // A press that left the object without coming back, or that turned into a drag, raises
            // only the up message.
            if (pressed)
            {
                Dispatch(clickedMsg);
            }

            Dispatch(upMsg);
            pressed = false;
        }
        #endregion

        #region IPointerEnterHandler
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            // Re-entering during the same press re-arms the click, so press, leave, return and
            // release still counts as a click.
            if (eventData.pointerPress == gameObj)
                pressed = true;

            Dispatch(enterMsg);
        }
        #endregion

        #region IPointerExitHandler
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (IsActive() == false)
                return;

            pressed = false;
            Dispatch(exitMsg);
        }
        #endregion

        #region Common Methods
        public void SetEventName(string eventName_)
        {
            eventName = eventName_;
            messageFilter = BuildMessageFilter();
        }

        public string GetEventName()
        {
            return eventName;
        }

        public void Refresh()
        {
            // Rebuilds only the cached filter; the receiver and the dispatcher are not looked up
            // again.
            messageFilter = BuildMessageFilter();
        }
        #endregion

        #region Old Version Support
        // 과거 HandCardAssistant 등을 위한 코드
        string BuildLegacyMessageFilter()
        {
            if(!eventName.IsNullOrEmpty())
                return eventName;

            StringBuilder strBld = new StringBuilder();
            strBld.Append(gameObject.name);

            // Walks up to the root and applies every ancestor's name through
            // InsertHierarchyPrefix, so the filter depends on the whole scene path.
            for (Transform tr = transform; tr.parent != null; tr = tr.parent)
            {
                strBld.InsertHierarchyPrefix(tr.parent.name);
            }

            return strBld.ToString();
        }
        #endregion

        #region Locator Methods
        Dispatcher FindDispatcher()
        {
            if(UseLegacyMode) // Old Version
                return GameSystem.Dispatcher;

            if (localReceiver != null)
                return (localReceiver as IDispatcherHolder).Dispatcher;

            return GameSystem.Dispatcher;
        }

        Component FindLocalReceiver()
        {
            // List<Component>를 static으로 생성할 경우 재진입 문제 발생 가능, 따라서 로컬 생성
            List<Component> cachedComponents = new List<Component>();

            // Starts at the parent, so a holder on this object is ignored. The nearest ancestor
            // with any IDispatcherHolder component wins.
            for (Transform tr = transform.parent; tr != null; tr = tr.parent)
            {
                cachedComponents.Clear();
                tr.GetComponents<Component>(cachedComponents);

                foreach(Component component in cachedComponents)
                {
                    IDispatcherHolder holder = component as IDispatcherHolder;

                    if (holder != null)
                        return component;
                }
            }

            return null;
        }
        #endregion

        #region Dispatching
        protected void Dispatch(MVUIMessage.MVUIMessageBase msg)
        {
            // The message objects are shared, so the sender is attached only for this call and
            // cleared afterwards.
            msg.GameObject = gameObj;
            dispatcher.Dispatch(null, msg, messageFilter);
            msg.GameObject = null;
        }
        #endregion

        #region Selectable Interface
        void PrepareAuxComps()
        {
            button = GetComponent<Button>();
        }

        protected bool IsActive()
        {
            // With a Button, a disabled or non-interactable button dispatches nothing. Without
            // one, only hierarchy activity counts.
            if (button != null)
                return button.isActiveAndEnabled && button.IsInteractable();
            else
                return gameObject.activeInHierarchy;
        }
        #endregion

        #region Debugging
        [Button(ButtonSizes.Medium)]
        public void PrintMessageFilter()
        {
            Debug.Log("MessageFilter: " + BuildMessageFilter() + "\n" + "FullPath: " + transform.GetFullName());
        }

        [Button(ButtonSizes.Medium), ShowIf("UseLocalReceiver", true)]
        public void PrintLocalReceiver()
        {
            Component c = FindLocalReceiver();

            if (c == null)
                Debug.Log("No local receiver found.");
            else
                Debug.Log("LocalReceiver: " + c.transform.GetFullName());
        }
        #endregion
    }
}
