/*
 * Adds OnBegin and OnEnd animation events at the start and end of each clip in the Animator's
 * controller, skipping any clip that already has OnBegin. When these events fire, the component
 * sends shared static begin and end messages through GameSystem.Dispatcher under a filter string.
 * Start caches the GameObject and Animator, registers the events, and then picks the filter:
 * EventName if it is not empty, otherwise the object's slash-separated hierarchy path. Dispatch
 * fills in the message's GameObject and Animator only for the duration of the send.
 */
using System.Text;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Animation
{
    [RequireComponent(typeof(Animator))]
    public partial class MVAnimationAssistant : MonoBehaviour
    {
        /// <summary>
        /// These static instances are shared by every MVAnimationAssistant, so one message object
        /// is reused for all sends of its type.
        /// </summary>
        private static readonly AnimationBegin beginMsg = new AnimationBegin();
        private static readonly AnimationEnd endMsg = new AnimationEnd();

        /// MessageBase을 상속받고 GameObject, Animator 라는 이름의 
        /// Public 필드가 존재해야 합니다.
        ///
        public partial class MVAnimationMessageBase : MessageBase
        {
        }

        /// Dispatcher에게 보낼 메시지입니다.
        ///
        public class AnimationBegin : MVAnimationMessageBase {}

        /// Dispatcher에게 보낼 메시지입니다.
        ///
        public class AnimationEnd : MVAnimationMessageBase {}

        public void PrintMessageFilter()
        {
            Debug.Log("FullPath: " + transform.GetFullName() + " / MessageFilter: " + messageFilter);
        }

        public void Dispatch(MVAnimationMessageBase msg)
        {
            // The shared message is filled with this component's GameObject and Animator just
            // before sending.
            msg.GameObject = gameObj;
            msg.Animator = animator;

            GameSystem.Dispatcher.Dispatch(null, msg, messageFilter);

            // Clearing the fields afterward means the shared static message keeps no reference to
            // this object once the dispatch returns.
            msg.GameObject = null;
            msg.Animator = null;
        }

        void Start()
        {
            // Both caches must be set before RegisterEvents and BuildMessageFilter run, since
            // those methods read animator and gameObj.
            gameObj = gameObject;
            animator = gameObj.GetComponent<Animator>();

            RegisterEvents();
            messageFilter = EventName == string.Empty ? BuildMessageFilter() : EventName;
        }

        void RegisterEvents()
        {
            // The events are added to the clip assets themselves, which is why clips shared
            // between instances are checked for an existing OnBegin.
            foreach (var clip in animator.runtimeAnimatorController.animationClips)
            {
                // A shared clip already given its events by another instance is skipped.
                if (System.Array.Exists(clip.events, e => e.functionName == "OnBegin"))
                {
                    continue;
                }

                // The begin event is placed at time 0 and the end event at clip.length.
                // DontRequireReceiver stops Unity from reporting an error when no receiver method
                // exists.
                var begin = new AnimationEvent()
                {
                    time = 0f,
                    functionName = "OnBegin",
                    messageOptions = SendMessageOptions.DontRequireReceiver
                };
                var end = new AnimationEvent()
                {
                    time = clip.length,
                    functionName = "OnEnd",
                    messageOptions = SendMessageOptions.DontRequireReceiver
                };

                clip.AddEvent(begin);
                clip.AddEvent(end);
            }
        }

        /// <summary>
        /// Builds the object's hierarchy path, for example Root/Panel/Button for a Button under
        /// Panel under Root.
        /// </summary>
        string BuildMessageFilter()
        {
            var delimeter = "/";
            var sb = new StringBuilder();
            sb.Append(gameObject.name);

            var current = gameObj;
            // Each pass prepends the parent's name and then a slash at that name's length. For
            // example, Button becomes PanelButton and then Panel/Button; the next pass gives
            // RootPanel/Button and then Root/Panel/Button.
            while (current.transform.parent != null)
            {
                var name = current.transform.parent.gameObject.name;
                sb.Insert(0, name);
                sb.Insert(name.Length, delimeter);
                current = current.transform.parent.gameObject;
            }

            return sb.ToString();
        }

        void OnBegin()
        {
        	// Only OnBegin checks that the Animator is enabled; OnEnd dispatches unconditionally.
        	if(animator.enabled)
        	{
            	Dispatch(beginMsg);
        	}
        }

        void OnEnd()
        {
            Dispatch(endMsg);
        }
    }
}
