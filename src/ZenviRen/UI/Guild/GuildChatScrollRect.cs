/*
 * Shows guild chat as a scrolling list where each message gets a placeholder slot named after its
 * chat index, and a pooled item is attached only while that slot overlaps the viewport. Guild
 * messages feed batches of chat data into a queue. A coroutine, started on the first join or leave
 * notice, drains that queue one message per frame, keeps a sorted copy of the data and builds the
 * slots. LateUpdate re-runs the visibility pass whenever the content moves. Dragging near the top
 * asks for older messages, which are prepended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    /// <summary>
    /// Expects two scene children: a slot template and an item pool that hands out and takes back
    /// items per chat type.
    /// </summary>
    public class GuildChatScrollRect : ScrollRect
    {
        // Scene References
        [SceneObject("./SlotSample")]
        private Transform slotSample = default;
        [SceneObject("./ScrollItemPool")]
        private GuildChatScrollItemPool itemPool = default;

        // Components
        private Chore slotCreateChore = null;

        /// <summary>
        /// When the content's height plus its local y is below this value at the end of a drag,
        /// older messages are requested.
        /// </summary>
        private float overScroll = 250;
        /// <summary>
        /// Last content position seen by LateUpdate, so the visibility pass runs only after the
        /// list actually moves.
        /// </summary>
        private Vector3 beforeContentPos = Vector3.zero;
        /// <summary>
        /// Pending batches, filled by the message handlers and drained in arrival order by
        /// SlotCreateChore.
        /// </summary>
        private Queue<ScrollItemCreateData> slotCreateQueue = new Queue<ScrollItemCreateData>();
        /// <summary>
        /// Every chat entry that has a slot, kept sorted by ChatIndex with one entry per index;
        /// UpdateItem looks items up here by the number in a slot's name.
        /// </summary>
        private List<IChatData> dataList = new List<IChatData>();
        /// <summary>
        /// One queued batch; Insert marks older history that goes at the top instead of the bottom.
        /// </summary>
        public class ScrollItemCreateData
        {
            public List<IChatData> DataList;
            public bool Insert;
        }

        #region Engine
        protected override void Awake()
        {
            base.Awake();
            if (GameSystem.IsInitialized)
                GameSystem.RegisterObject(this);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The slot-building coroutine is stopped so it cannot touch the pool or content after
            // destruction.
            if (slotCreateChore != null)
                slotCreateChore.Cancel();
            if (GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
        }
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            // Example: content height 2000 scrolled to local y -1800 gives 200, which is under
            // 250, so the previous page is requested.
            if ((content.sizeDelta.y + content.localPosition.y) < overScroll)
                new GuildMessage.RequestPrevChatDataList().Request(this);
        }
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (content != null)
            {
                // Compares against the stored position so the per-child visibility scan is skipped
                // on frames where nothing scrolled.
                if (beforeContentPos != content.localPosition)
                {
                    beforeContentPos = content.localPosition;
                    UpdateItem();
                }
            }
        }
        #endregion Engine
        #region Handler
        [Handler]
        private void OnHandler(GuildMessage.JoiningGuild msg)
        {
            // The slot coroutine is started lazily here, once, whether the player joined or left.
            if (slotCreateChore == null)
                slotCreateChore = Chore.Execute(SlotCreateChore);
            if (msg.IsJoin == true)
                new GuildMessage.RequestChatDataList().Request(this);
            else
            {
                if (content != null)
                {
                    // Leaving a guild drops pending batches, the data copy and every slot, and
                    // scrolls back to the top, so a later join starts empty.
                    slotCreateQueue.Clear();
                    dataList.Clear();
                    content.ClearChildren();
                    content.anchoredPosition = Vector2.zero;
                }
            }
        }
        [ReplyHandler]
        private void OnHandler(GuildMessage.RequestChatDataList msg)
        {
            slotCreateQueue.Enqueue(
                new ScrollItemCreateData { DataList = msg.ChatDataList, Insert = false });
        }
        [ReplyHandler]
        private void OnHandler(GuildMessage.RequestPrevChatDataList msg)
        {
            // The reply's list holds the older messages followed by the ones already shown.
            int oldChatCount = (dataList != null) ? dataList.Count : 0;
            List<IChatData> newDataList = new List<IChatData>(msg.ChatDataList);
            // Drops the trailing entries already held. Example: a reply of 30 with 20 held keeps
            // the first 10.
            newDataList.RemoveRange(newDataList.Count - oldChatCount, oldChatCount);
            // Reversed because the insert path moves each new slot to the front in turn, so the
            // order flips back.
            newDataList.Reverse();
            slotCreateQueue.Enqueue(
                new ScrollItemCreateData { DataList = newDataList, Insert = true });
        }
        [Handler]
        private void OnHandler(GuildMessage.ReceiveChatData msg)
        {
            slotCreateQueue.Enqueue(
                new ScrollItemCreateData { DataList = new List<IChatData> { msg.ChatData }, Insert = false });
        }
        [Handler]
        private void OnHandler(GuildMessage.RemoveChatItem msg)
        {
            RemoveChatScrollItem(msg.ChatIndex);
        }
        [Handler]
        private void OnHandler(GuildMessage.UpdateChatItem msg)
        {
            UpdateChatScrollItem(msg.ChatIndex, msg.ChatData);
        }
        #endregion Handler

        /// <summary>
        /// For every slot, the slot rectangle is moved into viewport space. Off-screen slots return
        /// their item to the pool. On-screen empty slots get a pooled item sized to the slot, or
        /// the slot is destroyed if its data is no longer held.
        /// </summary>
        private void UpdateItem()
        {
            for (int i = 0; i < content.childCount; i++) // 존재하는 컨텐츠의 항목 업데이트
            {
                Transform slot = content.GetChild(i);
                // Slot names are chat indexes written by CreateSlot, so this parse relies on that
                // naming.
                int index = int.Parse(slot.name);
                IChatData data = dataList.Find(chatData => { return (chatData.ChatIndex == index); });
                Rect slotRect = (slot as RectTransform).rect;
                // Offsets the slot rectangle by the slot and content positions so it can be
                // compared with the viewport rectangle.
                slotRect.position += (Vector2)(slot.localPosition + content.localPosition);
                ScrollItem item = slot.GetComponentInChildren<ScrollItem>();
                if (!viewRect.rect.Overlaps(slotRect)) // 컨텐츠 영역 밖에 있을때
                {
                    if (item != null)
                        itemPool.Enqueue(data.ChatType, item);
                }
                else
                {
                    if (item == null)
                    {
                        if (data == null)
                            Destroy(slot.gameObject);
                        else
                        {
                            item = itemPool.Dequeue(data.ChatType);
                            item.Index = index;
                            item.transform.SetParent(slot);
                            item.transform.localPosition = Vector3.zero;
                            item.transform.localScale = Vector3.one;
                            item.SetData(data);
                            item.SetActive(true);
                            RectTransform rt = item.transform as RectTransform;
                            // The item takes the slot's height so a reused item matches the space
                            // reserved for its message.
                            if (rt != null)
                                rt.sizeDelta = rt.sizeDelta.OverrideY(slotRect.height);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the stored data matched by the data's own ChatIndex, but finds the slot by the
        /// separate index argument. A slot without an attached item only picks up the new data when
        /// it next scrolls into view.
        /// </summary>
        private void UpdateChatScrollItem(long index, IChatData data)
        {
            int foundIndex = dataList.FindIndex(chatData => { return (chatData.ChatIndex == data.ChatIndex); });
            
            if (foundIndex != -1)
            {
                dataList[foundIndex] = data;
            }

            Transform slot = content.FindChildByName(index.ToString());

            if (slot != null)
            {
                ScrollItem item = slot.GetComponentInChildren<ScrollItem>();
                if (item != null)
                    item.SetData(data);
            }
        }
        /// <summary>
        /// Runs forever. Each frame it takes at most one batch and yields a frame after every
        /// message, so a large history is built over many frames.
        /// </summary>
        private IEnumerator SlotCreateChore()
        {
            while (true)
            {
                if (slotCreateQueue.Count > 0)
                {
                    List<Transform> childList = new List<Transform>();
                    ScrollItemCreateData createData = slotCreateQueue.Dequeue();
                    foreach (var data in createData.DataList)
                    {
                        ScrollItem item = itemPool.Dequeue(data.ChatType);
                        long chatIndex = data.ChatIndex;
                        // Removing any entry with the same index before adding keeps one entry per
                        // chat index, and the sort keeps ascending order for lookups.
                        dataList.RemoveAll(chatData => { return (chatData.ChatIndex == data.ChatIndex); });
                        dataList.Add(data);
                        dataList.Sort((x, y) => { return x.ChatIndex.CompareTo(y.ChatIndex); });
                        item.Index = (int)chatIndex;
                        item.SetData(data);
                        // The item must be active before its height is read on the next step.
                        item.SetActive(true); // call awake
                        // The slot's height comes from the item's own reported height, so slots
                        // vary per message.
                        Transform slot = CreateSlot(chatIndex, ((IHeight)item).Height);
                        AddChatScrollItem(item, chatIndex, createData.Insert);
                        childList.Add(slot);
                        yield return WaitFor.Update();
                    }
                    // For an insert batch, each slot is moved to the front in batch order, so the
                    // batch's last message ends up as the first child.
                    if (createData.Insert)
                        foreach (var slot in childList)
                            slot.SetAsFirstSibling();
                }

                yield return WaitFor.Update();
            }
        }
        /// <summary>
        /// Clones the template under content, where it lands as the last child; the name is the
        /// chat index so other methods can find the slot by name.
        /// </summary>
        private Transform CreateSlot(long index, float height)
        {
            Transform slot = Instantiate(slotSample, content);
            slot.SetActive(true);
            RectTransform rt = slot as RectTransform;
            if (rt != null)
                rt.sizeDelta = rt.sizeDelta.OverrideY(height);
            slot.name = index.ToString();
            return slot;
        }
        private void AddChatScrollItem(ScrollItem item, long chatIndex, bool insert)
        {
            Transform tf = item.transform;
            tf.SetParent(content.FindChildByName(chatIndex.ToString()));
            tf.localPosition = Vector3.zero;
            tf.localScale = Vector3.one;
            // This reorders the item within its slot, not the slot within content; the slot order
            // for inserts is handled after the batch.
            if (insert)
                tf.SetAsFirstSibling();
        }
        private void RemoveChatScrollItem(long index)
        {
            Transform slot = content.FindChildByName(index.ToString());
            if (slot != null)
            {
                // Unparented first so content stops counting it right away, since object
                // destruction in Unity happens later in the frame.
                slot.transform.parent = null;
                slot.gameObject.DestroySelf();
            }
        }
    }
}
