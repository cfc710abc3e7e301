/*
 * Lets a callback receive messages of type T through GameSystem. The constructor registers the
 * instance, and the [Handler] method forwards each delivered message to the callback. Unregister
 * detaches it and marks it dead, so any message still delivered afterwards is dropped.
 */
using System;

using Melvezo;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    class MessageAwaiter<T> where T : MessageBase
    {
        bool isRegistered;

        bool isDead;

        Action<T> onReceivedMessage;


        public MessageAwaiter(Action<T> onReceivedMessage)
        {
            this.onReceivedMessage = onReceivedMessage;

            RegisterSelf();
        }

        public void Unregister()
        {
            UnreigsterSelf();

            this.isDead = true;
        }

        void RegisterSelf()
        {
            // If GameSystem is not initialized at construction, the awaiter stays unregistered and
            // receives nothing.
            if (GameSystem.IsInitialized)
            {
                GameSystem.RegisterObject(this);
                this.isRegistered = true;
            }
        }

        void UnreigsterSelf()
        {
            if (GameSystem.IsInitialized && this.isRegistered)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        [Handler]
        void MessageHandler(T msg)
        {
            if (!this.isDead)
            {
                this.onReceivedMessage(msg);
            }
        }
    }
}
