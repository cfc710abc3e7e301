/*
 * Queues ribbon banner messages and plays them one after another through an Animator. In Awake,
 * each instance registers in a static list, merges its ribbon objects' type flags and hides
 * itself. The static Show picks a registered ribbon with a matching flag, queues the text and
 * activates it. Update then cycles through Ready, Show and Hide until the queue is empty, and the
 * object deactivates again.
 */
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Localization;
using ZenviRen.Presentation;

namespace ZenviRen.UI
{
    public partial class RibbonMessage : MonoBehaviour, IHolderable
    {
        [System.Serializable]
        public partial class RibbonObj
        {
            
        }

        public partial class MessageInfo
        {
            public MessageInfo(string text, Type type, IEnumerator showComplete)
            {
                this.text = text;
                this.type = type;
                this.showComplete = showComplete;
            }
        }

        static List<RibbonMessage> ribbonMessageList = new List<RibbonMessage>();

        /// <summary>
        /// Returns the first registered ribbon sharing any flag bit with type, or null.
        /// </summary>
        public static RibbonMessage Get(Type type)
        {
            foreach (var item in ribbonMessageList)
            {
                if ((item.type & type) > 0)
                {
                    return item;
                }
            }

            return null;
        }

        public static void Show(string text, RibbonMessage.Type type, IEnumerator showComplete = null)
        {
            RibbonMessage choosed = null;
            // Unlike Get, this loop does not stop early, so the last matching ribbon in
            // registration order receives the message.
            foreach (var item in ribbonMessageList)
            {
                if((item.type & type) > 0)
                {
                    choosed = item;
                }
            }
            if (choosed == null)
            {
                Debug.Log(string.Format("There are no {0} ribbons in Hierachy.", type.ToString()));
                return;
            }

            choosed.messageQueue.Enqueue(new MessageInfo(text, type, showComplete));
            // Activating the object resumes Update, which consumes the queue.
            choosed.gameObject.SetActive(true);
        }

        public static bool IsShown()
        {
            foreach (var item in ribbonMessageList)
            {
                if (item.gameObject.activeSelf)
                    return true;
            }
            return false;
        }

        void Awake()
        {
            foreach (RibbonObj obj in ribbonObjList)
            {
                type |= obj.type;
            }

            animator = GetComponent<Animator>();            
            // Hidden until a message arrives; the static list still lets Show find it while
            // inactive.
            gameObject.SetActive(false);

            ribbonMessageList.Add(this);
            Holder.Add(this);
        }

        void OnDestroy()
        {
            ribbonMessageList.Remove(this);
        }

        void Update()
        {
            switch (state)
            {
                case State.Ready:

                    if (messageQueue.Count == 0) return;
                    MessageInfo info = messageQueue.Dequeue();

                    // 배너 설정
                    foreach (var item in ribbonObjList)
                    {
                        // Exact type equality, not a flag test, picks the banner. Only the
                        // matching ribbon object gets the text and shows its objects, and all the
                        // others are hidden.
                        if (item.type == info.type)
                        {
                            item.text.CheckDefaultFont().text = info.text;
                            foreach (GameObject obj in item.objectList)
                            {
                                obj.SetActive(true);
                            }
                        }
                        else
                        {
                            foreach (GameObject obj in item.objectList)
                            {
                                obj.SetActive(false);
                            }
                        }
                    }

                    // The shorter fastDelay is used while more messages are waiting, so a backlog
                    // drains faster; the last message gets defaultDelay.
                    remainWait = (messageQueue.Count > 0 ? fastDelay : defaultDelay) / timeScale;
                    animator.Play("Show");
                    state = State.Show;

                    break;
                case State.Show:

                    // A left mouse press ends the wait at once.
                    if (Input.GetMouseButtonDown(0))
                    {
                        remainWait = 0;
                    }
                    remainWait -= Time.deltaTime * timeScale;

                    // Hides when the wait runs out, or when the animator has already left the Show
                    // state.
                    if (remainWait <= 0 || !animator.GetCurrentAnimatorStateInfo(0).IsName("Show"))
                    {
                        animator.Play("Hide");
                        state = State.Hide;
                    }

                    break;
                case State.Hide:

                    // Stays in Hide until the Hide animation ends, and deactivates only if nothing
                    // new was queued in the meantime.
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
                    {
                        state = State.Ready;

                        if (messageQueue.Count == 0)
                        {
                            gameObject.SetActive(false);
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        public void JumpTime(float seconds)
        {
            // Advances the animator and the wait by the same scaled amount, so a skip keeps the
            // animation and the timer together.
            animator.Update(seconds / timeScale);
            remainWait -= seconds / timeScale;
        }

        public void SetTimeScale(float scale)
        {
            // The animator's playback speed follows the same scale as the wait.
            timeScale = scale;
            animator.speed = scale;
        }

        public bool IsComplete()
        {
            return false;
        }

        public void ShowRibbon()
        {
            transform.FindChildByName("Ribbon").SetActive(true);
        }

        public void HideRibbon()
        {
            transform.FindChildByName("Ribbon").SetActive(false);
        }
    }
}
