/*
 * Dispatches and replies are collected from any thread under one lock, then replayed on whichever
 * thread calls Update. Enqueue appends to items under the lock. Update swaps the filled list with
 * an empty spare while holding the lock, then sends outside it, so handlers run without the lock
 * held and anything they enqueue goes into the fresh list.
 */
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Messages handed over from any thread and sent on the owner's Update, in the order they came.
    /// A null dispatcher means the queue's own.
    /// </summary>
    public class MessageBridgeQueue
    {
        /// <summary>
        /// One pending send. IsReply picks Reply over Dispatch, and Receiver and Filter are read
        /// only for dispatches.
        /// </summary>
        struct Item
        {
            public Dispatcher Dispatcher;
            public object Receiver;
            public MessageCore Message;
            public object Filter;
            public bool IsReply;
        }

        Dispatcher dispatcher;
        object lockObj = new object();
        /// <summary>
        /// Producers fill items while sending holds the batch being sent. Update trades the two
        /// lists so that no list is allocated per batch.
        /// </summary>
        List<Item> items = new List<Item>();
        List<Item> sending = new List<Item>();

        public MessageBridgeQueue(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void EnqueueDispatch(Dispatcher target, object receiver, MessageBase msg, object filter)
        {
            Enqueue(new Item { Dispatcher = target, Receiver = receiver, Message = msg, Filter = filter });
        }

        public void EnqueueReply(Dispatcher target, RequestBase req)
        {
            Enqueue(new Item { Dispatcher = target, Message = req, IsReply = true });
        }

        /// <summary>
        /// Drops only pending items. A batch already swapped into sending still goes out.
        /// </summary>
        public void Clear()
        {
            lock (lockObj)
            {
                items.Clear();
            }
        }

        /// <summary>
        /// Messages enqueued by handlers during this call go out on the next Update.
        /// </summary>
        public void Update()
        {
            lock (lockObj)
            {
                if (items.Count == 0)
                    return;
                // The lock is held only for this swap, so enqueuing threads wait just for the
                // exchange, not for the handlers.
                var swap = sending;
                sending = items;
                items = swap;
            }

            for (int i = 0; i < sending.Count; ++i)
            {
                var item = sending[i];
                var target = item.Dispatcher ?? dispatcher;
                if (item.IsReply)
                    target.Reply((RequestBase)item.Message);
                else
                    target.Dispatch(item.Receiver, (MessageBase)item.Message, item.Filter);
            }
            // Leaves sending empty so it can serve as the spare on the next swap.
            sending.Clear();
        }

        void Enqueue(Item item)
        {
            lock (lockObj)
            {
                items.Add(item);
            }
        }
    }
}
