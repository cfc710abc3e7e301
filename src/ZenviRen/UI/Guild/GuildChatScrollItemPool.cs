/*
 * Chat row items are recycled through one queue of ScrollItems per ChatType. Enqueue hides an
 * item, moves it under this object and clears its Index before queueing it. Dequeue returns the
 * oldest queued item of that type, or clones the matching Copy template when that queue is empty.
 * The Sample items are kept apart from the Copy templates and are only handed out by
 * GetScrollItemSample, so pooled rows never share state with them. An item that Dequeue takes from
 * the queue comes back as Enqueue left it: inactive, parented here, with Index -1.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;


namespace ZenviRen.UI.Guild
{
    /// <summary>
    /// 보기 전용에서는 Sample과 Pool 사이에 쓰레기 값이 남지 않기 위함
    /// </summary>
    public class GuildChatScrollItemPool : MVUIPartBehaviour
    {
        [SceneObject("./Sample/ChatScrollItem")] private ScrollItem chatItemSample = null;
        [SceneObject("./Sample/ChatScrollItem_Me")] private ScrollItem chatItemSample_Me = null;
        [SceneObject("./Sample/ChatScrollItem_Notice")] private ScrollItem chatItemSample_Notice = null;
        [SceneObject("./Sample/ChatScrollItem_RequestCard")] private ScrollItem chatItemSample_RequestCard = null;
       
        [SceneObject("./Copy/ChatScrollItem")] private ScrollItem chatItemCopy = null;
        [SceneObject("./Copy/ChatScrollItem_Me")] private ScrollItem chatItemCopy_Me = null;
        [SceneObject("./Copy/ChatScrollItem_Notice")] private ScrollItem chatItemCopy_Notice = null;
        [SceneObject("./Copy/ChatScrollItem_RequestCard")] private ScrollItem chatItemCopy_RequestCard = null;
        /// <summary>
        /// Queues are created lazily by both Enqueue and Dequeue, so either can be called first for
        /// any ChatType.
        /// </summary>
        private Dictionary<ChatType, Queue<ScrollItem>> poolDic = new Dictionary<ChatType, Queue<ScrollItem>>();


        /// <summary>
        /// 재활용하기 위해 쓰지 않는 스크롤 아이템은 큐에 넣
        /// </summary>
        public void Enqueue(ChatType chatType, ScrollItem scrollItem)
        {
            if (!poolDic.ContainsKey(chatType))
            {
                poolDic.Add(chatType, new Queue<ScrollItem>());
            }

            // Hiding the item and reparenting it under the pool takes it out of the visible list.
            // Resetting Index to -1 means a reused item carries no row index from its last use.
            scrollItem.SetActive(false);
            scrollItem.transform.SetParent(transform);
            scrollItem.Index = -1;   
            poolDic[chatType].Enqueue(scrollItem);
        }


        /// <summary>
        /// 아이템이 부족할시 스크롤 아이템을 생성하고, 여유있을시 큐에서 DeQueue, 이후 활성화
        /// </summary>
        public ScrollItem Dequeue(ChatType chatType)
        {
            if (!poolDic.ContainsKey(chatType))
            {
                poolDic.Add(chatType, new Queue<ScrollItem>());
            }

            // Queue order makes reuse first-in, first-out, so the item pooled earliest is handed
            // out again first.
            if (poolDic[chatType].Count > 0)
            {
                return poolDic[chatType].Dequeue();
            }

            // A newly created item is not tracked by the pool until the caller returns it through
            // Enqueue.
            return CreateChatScrollItem(chatType);
        }

        /// <summary>
        /// 해당 ChatType에 맞는 ScrollItem Sample을 반환
        /// </summary>
        /// <param name="type">ChatType</param>
        public ScrollItem GetScrollItemSample(ChatType type)
        {
            ScrollItem result=null;
            // Any ChatType without a case here, for example a new enum value, leaves result null,
            // so callers get null.
            switch (type)
            {
                case ChatType.Chat:
                    result = chatItemSample;
                    break;
                case ChatType.Chat_Me:
                    result = chatItemSample_Me;
                    break;
                case ChatType.Notice:
                    result = chatItemSample_Notice;
                    break;
                case ChatType.Request_Card:
                    result = chatItemSample_RequestCard;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 필요할시 스크롤 아이템을 생성
        /// </summary>
        private ScrollItem CreateChatScrollItem(ChatType chatType)
        {
            ScrollItem result = null;
            switch (chatType)
            {
                case ChatType.Chat:
                    // The clone comes from the Copy template, not the Sample, and Instantiate is
                    // given no parent, so the caller has to place it. A type with no case returns
                    // null.
                    result = Instantiate(chatItemCopy).GetComponent<ScrollItem>();
                    break;
                case ChatType.Chat_Me:
                    result = Instantiate(chatItemCopy_Me).GetComponent<ScrollItem>();
                    break;
                case ChatType.Notice:
                    result = Instantiate(chatItemCopy_Notice).GetComponent<ScrollItem>();
                    break;
                case ChatType.Request_Card:
                    result = Instantiate(chatItemCopy_RequestCard).GetComponent<ScrollItem>();
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
