using System.Threading;

namespace Melvezo
{
    /// <summary>
    /// One value per thread.
    /// </summary>
    public class TlsSlot<T> where T : class
    {
        ThreadLocal<T> local = new ThreadLocal<T>();

        public T Value
        {
            get { return local.Value; }
            set { local.Value = value; }
        }
    }

    /// <summary>
    /// Reads a TlsSlot once and keeps the value, for an owner used from one thread. GetOrNew fills
    /// an empty slot; Flush forgets the kept value so the next read goes to the slot again.
    /// </summary>
    public class TlsCached<T> where T : class, new()
    {
        TlsSlot<T> slot;
        T cached;

        public TlsCached(TlsSlot<T> slot)
        {
            this.slot = slot;
        }

        public T GetOrNew()
        {
            if (cached != null)
                return cached;
            cached = slot.Value;
            if (cached == null)
            {
                cached = new T();
                slot.Value = cached;
            }
            return cached;
        }

        public void Flush()
        {
            cached = null;
        }

        public static implicit operator T(TlsCached<T> tls)
        {
            return tls.GetOrNew();
        }
    }
}
