/*
 * Holds dispatches, requests and replies with a due time and hands them to the dispatcher fixed at
 * construction once Update finds them due. Each Enqueue method builds an Item through an At
 * overload, which sets the due time, then passes it to Add, which fills in kind, payload and a
 * rising serial; request variants then set ReplyAs or ReplyHandler on the returned item. Update
 * gathers due items, drops them from the pending list, sorts them with CompareDue and passes each
 * to Send, which picks the dispatcher call by Kind.
 */
using System;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Messages held until a time and then handed to a dispatcher on its thread's Update. A float
    /// delay counts in game seconds (TimeEx.Time) from the call; a DateTime is a wall-clock time.
    /// Messages due in the same Update go out in due order, and in call order when due together.
    /// </summary>
    public class DelayedMessageQueue
    {
        enum Kind
        {
            Dispatch,
            Request,
            RequestWithHandler,
            Reply,
        }

        class Item
        {
            /// <summary>
            /// Chooses the dispatcher call in Send and which of ReplyAs or ReplyHandler is set.
            /// </summary>
            public Kind Kind;
            public bool ByDate;
            public float Time;
            public DateTime Date;
            /// <summary>
            /// Stamped by Add from the rising counter; CompareDue falls back to it so equal due
            /// times keep call order.
            /// </summary>
            public long Serial;
            public object Receiver;
            public MessageCore Message;
            public object Filter;
            public object ReplyAs;
            public Delegate ReplyHandler;
        }

        Dispatcher dispatcher;
        List<Item> items = new List<Item>();
        List<Item> dueItems = new List<Item>();
        long serial;

        public DelayedMessageQueue(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void EnqueueDispatch(float delay, object receiver, MessageBase msg, object filter)
        {
            Add(At(delay), Kind.Dispatch, receiver, msg, filter);
        }

        public void EnqueueDispatch(DateTime targetTime, object receiver, MessageBase msg, object filter)
        {
            Add(At(targetTime), Kind.Dispatch, receiver, msg, filter);
        }

        public void EnqueueRequest(float delay, object receiver, RequestBase req, object replyAs, object filter)
        {
            Add(At(delay), Kind.Request, receiver, req, filter).ReplyAs = replyAs;
        }

        public void EnqueueRequest(DateTime targetTime, object receiver, RequestBase req, object replyAs, object filter)
        {
            Add(At(targetTime), Kind.Request, receiver, req, filter).ReplyAs = replyAs;
        }

        public void EnqueueRequestWithHandler(float delay, object receiver, RequestBase req, Delegate replyHandler, object filter)
        {
            Add(At(delay), Kind.RequestWithHandler, receiver, req, filter).ReplyHandler = replyHandler;
        }

        public void EnqueueRequestWithHandler(DateTime targetTime, object receiver, RequestBase req, Delegate replyHandler, object filter)
        {
            Add(At(targetTime), Kind.RequestWithHandler, receiver, req, filter).ReplyHandler = replyHandler;
        }

        public void EnqueueReply(float delay, RequestBase req)
        {
            Add(At(delay), Kind.Reply, null, req, null);
        }

        public void EnqueueReply(DateTime targetTime, RequestBase req)
        {
            Add(At(targetTime), Kind.Reply, null, req, null);
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Sends what is due. A message queued by a handler during this call waits for the next
        /// Update even with a zero delay.
        /// </summary>
        public void Update()
        {
            if (items.Count == 0)
                return;

            // Both clocks are read once, so every item in this pass is judged against the same
            // instants.
            float now = TimeEx.Time;
            DateTime nowDate = DateTime.Now;
            for (int i = 0; i < items.Count; ++i)
            {
                var item = items[i];
                // Example: queued at game time 10 with a delay of 2, Time is 12, so it is due once
                // TimeEx.Time reaches 12.
                bool due = item.ByDate ? item.Date <= nowDate : item.Time <= now;
                if (due)
                    dueItems.Add(item);
            }
            if (dueItems.Count == 0)
                return;

            // Due items leave the pending list before any is sent, so a handler that queues a new
            // message adds it to items, not to this batch.
            items.RemoveAll(item => dueItems.Contains(item));
            dueItems.Sort(CompareDue);
            // A fresh dueItems replaces the one being sent, so an Update reached from a handler
            // fills its own list instead of changing this one mid-loop.
            var sending = dueItems;
            dueItems = new List<Item>();
            for (int i = 0; i < sending.Count; ++i)
                Send(sending[i]);
        }

        void Send(Item item)
        {
            switch (item.Kind)
            {
                case Kind.Dispatch:
                    // Dispatch items hold a MessageBase and the other kinds a RequestBase, as the
                    // Enqueue methods take them, so these casts match.
                    dispatcher.Dispatch(item.Receiver, (MessageBase)item.Message, item.Filter);
                    break;
                case Kind.Request:
                    dispatcher.Request((RequestBase)item.Message, item.ReplyAs, item.Filter);
                    break;
                case Kind.RequestWithHandler:
                    dispatcher.RequestWithHandler((RequestBase)item.Message, item.ReplyHandler, item.Filter);
                    break;
                case Kind.Reply:
                    dispatcher.Reply((RequestBase)item.Message);
                    break;
            }
        }

        static int CompareDue(Item l, Item r)
        {
            // A game-time item and a date item have no common scale, so a mixed pair is ordered by
            // serial alone.
            if (l.ByDate == r.ByDate)
            {
                int c = l.ByDate ? l.Date.CompareTo(r.Date) : l.Time.CompareTo(r.Time);
                if (c != 0)
                    return c;
            }
            return l.Serial.CompareTo(r.Serial);
        }

        Item At(float delay)
        {
            var item = new Item();
            // A zero delay gives the current time, which Update's <= test treats as already due.
            item.Time = TimeEx.Time + delay;
            return item;
        }

        Item At(DateTime targetTime)
        {
            var item = new Item();
            item.ByDate = true;
            item.Date = targetTime;
            return item;
        }

        Item Add(Item item, Kind kind, object receiver, MessageCore msg, object filter)
        {
            item.Kind = kind;
            item.Receiver = receiver;
            item.Message = msg;
            item.Filter = filter;
            item.Serial = ++serial;
            items.Add(item);
            // Returned so request callers can set ReplyAs or ReplyHandler after the shared fields.
            return item;
        }
    }
}
