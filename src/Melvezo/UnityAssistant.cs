using UnityEngine;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Unity의 각종 편의기능 제공 클래스.
    /// </summary>
    public
    partial class UnityAssistant
    {
        static UnityAssistant()
        {
            // One shared buffer is used by every call. These methods must therefore not nest, and
            // they must run on Unity's main thread.
            compoBuffer = new List<UnityAssistantBase>();
        }

        /// <summary>
        /// UnityAssistant를 상속받은 컴포넌트에 대하여,
        /// 메시지를 받을 수신자를 설정한다.
        /// </summary>
        public
        static
            bool
        SetReceiver(GameObject obj, object receiver)
        {
            return SetReceiver(obj.transform, receiver);
        }

        /// <summary>
        /// UnityAssistant를 상속받은 컴포넌트에 대하여,
        /// 메시지를 받을 수신자를 설정한다.
        /// </summary>
        public
        static
            bool
        SetReceiver(Component compo, object receiver)
        {
            bool result = false;

            // Only components on this object are set, not those on children. The buffer is cleared
            // afterwards so it holds no component references.
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            foreach (var item in compoBuffer)
            {
                item.MessageReceiver = receiver;
            }
            // True if any UnityAssistantBase was found, even when the animator has no assistant.
            if (0 < compoBuffer.Count)
                result = true;
            compoBuffer.Clear();


            // The animator's MechanimStateAssistant also gets the receiver, and success on either
            // side makes the result true.
            result |= MechanimStateAssistant.SetReceiver(compo, receiver);

            return result;
        }

        /// <summary>
        /// UnityAssistant를 상속받은 컴포넌트에 대하여,
        /// 메시지를 받을 수신자를 돌려준다.
        /// </summary>
        public
        static
            object
        GetReceiver(GameObject obj)
        {
            return GetReceiver(obj.transform);
        }

        /// <summary>
        /// UnityAssistant를 상속받은 컴포넌트에 대하여,
        /// 메시지를 받을 수신자를 돌려준다.
        /// </summary>
        public
        static
            object
        GetReceiver(Component compo)
        {
            object  result = null;
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            foreach (var item in compoBuffer)
            {
                // The first non-null receiver among the components wins, in GetComponents order.
                if (item.MessageReceiver != null)
                {
                    result = item.MessageReceiver;
                    break;
                }
            }
            compoBuffer.Clear();

            // The MechanimStateAssistant is consulted only when no component had a receiver.
            if (result != null)
                return result;

            {
                var animator = compo.GetComponent<Animator>();
                if (animator != null)
                {
                    var mechanimStateDispatch = animator.GetBehaviour<MechanimStateAssistant>();
                    if (mechanimStateDispatch != null)
                    {
                        return mechanimStateDispatch.MessageReceiver;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// GameObject로부터 UnityAssistantBase를 상속받은 컴포넌트의 EventName 필드에 eventName의 값을 수정한다.
        /// </summary>
        public
        static
            bool
        SetEventName(GameObject obj, string eventName)
        {
            return SetEventName(obj.transform, eventName);
        }

        /// <summary>
        /// Transform으로부터 UnityAssistantBase를 상속받은 컴포넌트의 EventName 필드에 eventName의 값을 수정한다.
        /// </summary>
        public
        static
            bool
        SetEventName(Component compo, string eventName)
        {
            bool result = false;
            compo.GetComponents<UnityAssistantBase>(compoBuffer);
            foreach (var item in compoBuffer)
            {
                item.EventName = eventName;
            }
            if (0 < compoBuffer.Count)
                result = true;

            compoBuffer.Clear();
            return result;
        }
    }
}
