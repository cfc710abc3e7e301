/*
 * Lets a callback answer queries of type T through GameSystem. The constructor registers the
 * instance, and the [Handler] method returns the callback's answer. After Unregister the instance
 * is marked dead and answers false without calling the callback.
 */
using System;

using Melvezo;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    class QueryAwaiter<T> where T : QueryBase
    {
        bool isRegistered;

        bool isDead;

        Func<T, bool> onReceivedQuery;


        public QueryAwaiter(Func<T, bool> onReceivedQuery)
        {
            this.onReceivedQuery = onReceivedQuery;

            RegisterSelf();
        }

        public void Unregister()
        {
            UnreigsterSelf();

            this.isDead = true;
        }

        void RegisterSelf()
        {
            // Registration only happens if GameSystem is initialized at construction time.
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
        bool QueryHandler(T query)
        {
            return !isDead && onReceivedQuery(query);
        }
    }
}
